/*
 * Builds a ScanPayGoSetup for one profile and store by fetching a ScanPayGoProfile through the
 * inherited PostData under the name ScanPayGoProfileGet, then walking its feature flags. Each
 * flag's name is compared with the FeatureFlagsEnum cases, and its string value is stored
 * unchanged, parsed to a bool or int, cast to an enum, or OR-ed into the allowed payment types.
 * Flags whose names match no case are ignored. Setup properties that no flag sets keep the
 * defaults from new ScanPayGoSetup().
 */
using System;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;

namespace Infrastructure.Data.Omniservice.ScanPayGo.Setup
{
    public class SetupRepository : MelriVik.Omni.Infrastructure.Data.Omniservice.Base.BaseRepository, ISetupRepository
    {
        /// <summary>
        /// Returns a new setup object on every call and caches nothing. A setup with no flags still
        /// comes back, carrying only constructor defaults.
        /// </summary>
        public ScanPayGoSetup GetScanPayGoSetup(string profileId, string storeNo)
        {
            string methodName = "ScanPayGoProfileGet";
            object parameters = new { profileId, storeNo };
            var scanProfile = PostData<ScanPayGoProfile>(parameters, methodName);
            var setup = new ScanPayGoSetup();
            // If PostData returns null, reading Flags throws NullReferenceException. The checks
            // are separate ifs rather than else-if, so every name is tested for each flag. When a
            // name appears twice, the later flag wins for plain assignments, while payment bits
            // only accumulate.
            foreach (var flag in scanProfile.Flags.Flags)
            {
                if (flag.name == FeatureFlagsEnum.AllowAnonymousUser)
                {
                    // Convert.ToBoolean(string) accepts "True" or "False" in any case and returns
                    // false for null. Other text, such as "1" or "yes", throws FormatException and
                    // aborts the whole setup build.
                    setup.AllowAnonymousUser = Convert.ToBoolean(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.DeviceType)
                {
                    // Convert.ToInt32 turns "2" into 2, returns 0 for null and throws
                    // FormatException on non-numeric text. The enum cast accepts any integer, even
                    // one that no member defines.
                    setup.DeviceType = (MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoDeviceType)Convert.ToInt32(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.AllowShopHome)
                {
                    // Unlike AllowAnonymousUser, this value is kept as the raw string and is not
                    // parsed to a bool.
                    setup.AllowShopHome = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.AllowShopCatalog)
                {
                    // The AllowShopCatalog flag sets CatalogType, the same way as the other
                    // numeric enum flags.
                    setup.CatalogType = (ScanPayGoCatalogType)Convert.ToInt32(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.DefaultWebStore)
                {
                    setup.DefaultWebStore = flag.value;
                }

                // A true flag adds its bit, and a false flag leaves AllowedPaymentTypes unchanged
                // without clearing anything. For example, card "true", points "false" and cash
                // "true" gives CardPayment | CashPayment.
                if (flag.name == FeatureFlagsEnum.AllowCardPayments && Convert.ToBoolean(flag.value))
                {
                    setup.AllowedPaymentTypes |= ScanPayGoPaymentType.CardPayment;
                }

                if (flag.name == FeatureFlagsEnum.AllowPointsPayments && Convert.ToBoolean(flag.value))
                {
                    setup.AllowedPaymentTypes |= ScanPayGoPaymentType.PointsPayment;
                }

                if (flag.name == FeatureFlagsEnum.AllowCashPayments && Convert.ToBoolean(flag.value))
                {
                    setup.AllowedPaymentTypes |= ScanPayGoPaymentType.CashPayment;
                }

                // CardPaymentType is set separately from the CardPayment bit above. Sending this
                // flag does not by itself allow card payments.
                if (flag.name == FeatureFlagsEnum.CardPaymentType)
                {
                    setup.CardPaymentType = (ScanPayCardPaymentType)Convert.ToInt32(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.CheckStatusTimer)
                {
                    // For example, "30" becomes 30. An empty string throws FormatException, while
                    // null gives 0.
                    setup.CheckStatusTimer = Convert.ToInt32(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.TermsAndConditionURL)
                {
                    setup.TermsAndConditionURL = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.TermsAndConditionVersion)
                {
                    setup.TermsAndConditionVersion = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.PrivacyPolicyURL)
                {
                    setup.PrivacyPolicyURL = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.PrivacyPolicyVersion)
                {
                    setup.PrivacyPolicyVersion = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.EnablePlatformPayment)
                {
                    setup.EnablePlatformPayment = Convert.ToBoolean(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.PlatformPaymentCurrencyCode)
                {
                    setup.PlatformPaymentCurrencyCode = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.PlatformPaymentCountryCode)
                {
                    setup.PlatformPaymentCountryCode = flag.value;
                }

                // The Google Pay JSON values are stored as strings and are not parsed or validated
                // here. They reach the setup exactly as the profile sent them.
                if (flag.name == FeatureFlagsEnum.GooglePayGatewayJson)
                {
                    setup.GooglePayGatewayJson = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.GooglePayAllowedAuthMethodsJson)
                {
                    setup.GooglePayAllowedAuthMethodsJson = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.GooglePayAllowedCardNetworksJson)
                {
                    setup.GooglePayAllowedCardNetworksJson = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.GooglePayMerchantName)
                {
                    setup.GooglePayMerchantName = flag.value;
                }

                // All Audkenni values are copied as raw strings, except AudkenniLoginEnabled,
                // which is parsed to a bool.
                if (flag.name == FeatureFlagsEnum.AudkenniBaseUrl)
                {
                    setup.AudkenniBaseUrl = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.AudkenniSecret)
                {
                    setup.AudkenniSecret = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.AudkenniClientID)
                {
                    setup.AudkenniClientID = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.AudkenniLoginEnabled)
                {
                    setup.AudkenniLoginEnabled = Convert.ToBoolean(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.AudkenniMessageToUser)
                {
                    setup.AudkenniMessageToUser = flag.value;
                }

                if (flag.name == FeatureFlagsEnum.AudkenniRedirectUrl)
                {
                    setup.AudkenniRedirectUrl = flag.value;
                }

                // The gate, survey and social-login switches all go through Convert.ToBoolean, so
                // each one follows the same "True"/"False" parsing and FormatException rule.
                if (flag.name == FeatureFlagsEnum.OpenGateEnabled)
                {
                    setup.OpenGateEnabled = Convert.ToBoolean(flag.value);
                }
                if (flag.name == FeatureFlagsEnum.CloseGateEnabled)
                {
                    setup.CloseGateEnabled = Convert.ToBoolean(flag.value);
                }
                if (flag.name == FeatureFlagsEnum.CustomerSurveyEnabled)
                {
                    setup.CustomerSurveyEnabled = Convert.ToBoolean(flag.value);
                }
                if (flag.name == FeatureFlagsEnum.GoogleLoginEnabled)
                {
                    setup.GoogleLoginEnabled = Convert.ToBoolean(flag.value);
                }
                if (flag.name == FeatureFlagsEnum.GoogleIosClientId)
                {
                    setup.GoogleIosClientId = flag.value;
                }
                if (flag.name == FeatureFlagsEnum.FacebookLoginEnabled)
                {
                    setup.FacebookLoginEnabled = Convert.ToBoolean(flag.value);
                }
                if (flag.name == FeatureFlagsEnum.AppleLoginEnabled)
                {
                    setup.AppleLoginEnabled = Convert.ToBoolean(flag.value);
                }

                // CardPaymentMethod is an integer enum separate from CardPaymentType, so both
                // flags may be set independently.
                if (flag.name == FeatureFlagsEnum.CardPaymentMethod)
                {
                    setup.CardPaymentMethod = (ScanPayGoCardPaymentMethod)Convert.ToInt32(flag.value);
                }

                if (flag.name == FeatureFlagsEnum.LsPayServiceIpAddress)
                {
                    setup.LsPayServiceIpAddress = flag.value;
                }

                // The port stays a string. Nothing here checks that it is numeric or that the
                // address is well formed.
                if (flag.name == FeatureFlagsEnum.LsPayServicePort)
                {
                    setup.LsPayServicePort = flag.value;
                }

                if(flag.name == FeatureFlagsEnum.LsPayPluginId)
                {
                    setup.LsPayPluginId = flag.value;
                }

                if(flag.name == FeatureFlagsEnum.AddCardBeforeShopping)
                {
                    setup.AddCardBeforeShopping = Convert.ToBoolean(flag.value);
                }
                // A ShowCustomerQrCode value that is not a bool string throws here, like every
                // other Convert.ToBoolean call in the loop.
                if(flag.name == FeatureFlagsEnum.ShowCustomerQrCode)
                {
	                setup.ShowCustomerQrCode = Convert.ToBoolean(flag.value);
                }

            }
            // The caller receives whatever the flags set. Any property that no flag reached holds
            // its default.
            return setup;
        }
    }
}
