/*
 * Names the feature flags a scan-and-go profile may carry; FeatureFlag.name holds one of these
 * values, and the flag's text value is read according to the flag.
 */
namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup
{
    /// <summary>
    /// The names of a scan-and-go profile's feature flags. The service may send a flag by name or
    /// by number, so the numbers must not change.
    /// </summary>
    public enum FeatureFlagsEnum
    {
        AllowAnonymousUser = 0,
        /// <summary>
        /// The value is a ScanPayGoDeviceType number, e.g. "1" for a retail-owned device.
        /// </summary>
        DeviceType = 1,
        AllowShopHome = 2,
        /// <summary>
        /// The value is a ScanPayGoCatalogType number, e.g. "2" for Hierarchy.
        /// </summary>
        AllowShopCatalog = 3,
        DefaultWebStore = 4,
        AllowCardPayments = 5,
        AllowPointsPayments = 6,
        AllowCashPayments = 7,
        /// <summary>
        /// The value is a ScanPayCardPaymentType number.
        /// </summary>
        CardPaymentType = 8,
        /// <summary>
        /// The value is milliseconds as text, e.g. "3000".
        /// </summary>
        CheckStatusTimer = 9,
        TermsAndConditionURL = 10,
        TermsAndConditionVersion = 11,
        PrivacyPolicyURL = 12,
        PrivacyPolicyVersion = 13,
        EnablePlatformPayment = 14,
        PlatformPaymentCurrencyCode = 15,
        PlatformPaymentCountryCode = 16,
        GooglePayGatewayJson = 17,
        GooglePayAllowedAuthMethodsJson = 18,
        GooglePayAllowedCardNetworksJson = 19,
        GooglePayMerchantName = 20,
        AudkenniBaseUrl = 21,
        AudkenniSecret = 22,
        AudkenniClientID = 23,
        AudkenniLoginEnabled = 24,
        AudkenniMessageToUser = 25,
        AudkenniRedirectUrl = 26,
        OpenGateEnabled = 27,
        CloseGateEnabled = 28,
        CustomerSurveyEnabled = 29,
        GoogleLoginEnabled = 30,
        GoogleIosClientId = 31,
        FacebookLoginEnabled = 32,
        AppleLoginEnabled = 33,
        /// <summary>
        /// The value is a ScanPayGoCardPaymentMethod number, e.g. "1" for LsPay.
        /// </summary>
        CardPaymentMethod = 34,
        LsPayServiceIpAddress = 35,
        LsPayServicePort = 36,
        LsPayPluginId = 37,
        AddCardBeforeShopping = 38,
        /// <summary>
        /// A new flag takes the next free number; an existing number is never reused, because the
        /// service may send flags by number.
        /// </summary>
        ShowCustomerQrCode = 39
    }
}
