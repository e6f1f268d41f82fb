/*
 * Holds one store's scan-and-go settings, most properties named after the feature flag they come
 * from. The constructor sets the defaults that stand when the profile leaves a flag out. Bool
 * settings start false, and strings the constructor does not set start null.
 * ScanPayGoAppData.AppSetup holds the current instance.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup
{
    /// <summary>
    /// A store's scan-and-go settings, read from the feature flags of its profile. A flag the
    /// profile leaves out keeps the default set here.
    /// </summary>
    public class ScanPayGoSetup
    {
        /// <summary>
        /// 3000 ms means the till is checked every three seconds.
        /// </summary>
        public const int DefaultCheckStatusTimer = 3000;

        public ScanPayGoSetup()
        {
            // These strings start empty, not null; strings not set here, such as the Google Pay,
            // Audkenni and LsPay ones, start null.
            DefaultWebStore = string.Empty;
            AllowShopHome = string.Empty;
            TermsAndConditionURL = string.Empty;
            TermsAndConditionVersion = string.Empty;
            PrivacyPolicyURL = string.Empty;
            PrivacyPolicyVersion = string.Empty;
            CheckStatusTimer = DefaultCheckStatusTimer;
            // Each enum default here is that enum's 0 member, the value the property would have
            // anyway; setting it here names the default.
            DeviceType = ScanPayGoDeviceType.CustomerOwned;
            CatalogType = ScanPayGoCatalogType.SevenPlusOnline;
            // None: no way to pay is allowed until the setup allows one.
            AllowedPaymentTypes = ScanPayGoPaymentType.None;
            CardPaymentType = ScanPayCardPaymentType.SafeT;
            CardPaymentMethod = ScanPayGoCardPaymentMethod.Adyen;
        }

        public ScanPayGoDeviceType DeviceType { get; set; }
        public bool AllowAnonymousUser { get; set; }
        public string AllowShopHome { get; set; }
        /// <summary>
        /// Set from the AllowShopCatalog flag's number, e.g. 1 gives ItemCategory.
        /// </summary>
        public ScanPayGoCatalogType CatalogType { get; set; }

        /// <summary>
        /// The store items are looked up in.
        /// </summary>
        public string DefaultWebStore { get; set; }

        /// <summary>
        /// A set of bits, e.g. CardPayment | CashPayment = 5 allows card and till payment; test a
        /// bit with HasFlag, not ==.
        /// </summary>
        public ScanPayGoPaymentType AllowedPaymentTypes { get; set; }
        public ScanPayCardPaymentType CardPaymentType { get; set; }
        /// <summary>
        /// Its numbers are also kept in secure storage with the saved cards, so they matter beyond
        /// this object.
        /// </summary>
        public ScanPayGoCardPaymentMethod CardPaymentMethod { get; set; }
        public bool AddCardBeforeShopping { get; set; }

        /// <summary>
        /// Milliseconds between checks of whether the till has taken an order.
        /// </summary>
        public int CheckStatusTimer { get; set; }

        public string TermsAndConditionURL { get; set; }
        public string TermsAndConditionVersion { get; set; }
        public string PrivacyPolicyURL { get; set; }
        public string PrivacyPolicyVersion { get; set; }

        public bool EnablePlatformPayment { get; set; }
        public string PlatformPaymentCountryCode { get; set; }
        public string PlatformPaymentCurrencyCode { get; set; }
        public string GooglePayGatewayJson { get; set; }
        public string GooglePayAllowedAuthMethodsJson { get; set; }
        public string GooglePayAllowedCardNetworksJson { get; set; }
        public string GooglePayMerchantName { get; set; }
        /// <summary>
        /// No feature flag carries this one, so it stays null unless code sets it.
        /// </summary>
        public string ApplePayMerchantName { get; set; }

        public bool AudkenniLoginEnabled { get; set; }
        public string AudkenniBaseUrl { get; set; }
        public string AudkenniClientID { get; set; }
        public string AudkenniSecret { get; set; }
        public string AudkenniMessageToUser { get; set; }
        public string AudkenniRedirectUrl { get; set; }

        public bool GoogleLoginEnabled { get; set; }
        public string GoogleIosClientId { get; set; }
        public bool FacebookLoginEnabled { get; set; }
        public bool AppleLoginEnabled { get; set; }

        public bool OpenGateEnabled { get; set; }
        public bool CloseGateEnabled { get; set; }
        public bool CustomerSurveyEnabled { get; set; }
        public bool ShowCustomerQrCode { get; set; }

        public string LsPayServiceIpAddress { get; set; }
        /// <summary>
        /// The port is kept as text, as every flag value is.
        /// </summary>
        public string LsPayServicePort { get; set; }
        public string LsPayPluginId { get; set; }
    }
}
