/*
 * Fetches the scan-and-go setup for a store through an injected repository and writes each of its
 * fields into CrossSettings, the plugin's persistent key-value store, so a later failure can still
 * be answered. If the fetch or any write throws, the catch block falls back: a null or empty store
 * id yields a blank setup, an earlier cache rebuilds a setup field by field with defaults, and
 * otherwise null comes back. Each setting is written and read under the same key constant, keeping
 * both paths in step. The async method runs the same logic on the thread pool.
 */
using System;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using System.Threading.Tasks;
using Plugin.Settings;

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Setup
{
    public class SetupService
    {
		/// <summary>
		/// Set only by the constructor; each setup fetch goes through it, and a null repository
		/// shows up as a caught exception on the first fetch.
		/// </summary>
		private ISetupRepository repository;

		/// <summary>
		/// Settings keys, one per cached field. Both the write path and the fallback read use these
		/// constants, but changing a key's string value leaves values cached under the old key
		/// unreachable, so the fallback would treat them as missing.
		/// </summary>
		private const string SetupCatalogType = "SpgSetupCatalogType";
		private const string SetupDefaultWebStore = "SpgSetupDefaultWebStore";
        private const string SetupAllowedPaymentTypes = "SpgSetupAllowedPaymentTypes";
        private const string SetupCardPaymentType = "SpgSetupCardPaymentType";
        private const string SetupCheckStatusTimer = "SpgSetupCheckStatusTimer";
        private const string SetupTermsAndConditionURL = "SetupTermsAndConditionURL";
        private const string SetupTermsAndConditionVersion = "SetupTermsAndConditionVersion";
        private const string SetupAllowAnonymousUser = "SetupAllowAnonymousUser";
        private const string SetupAddCardBeforeShopping = "SetupAddCardBeforeShopping";
        private const string SetupEnablePlatformPayment = "SetupEnablePlatformPayment";
        private const string SetupPlatformPaymentCountryCode = "SetupPlatformPaymentCountryCode";
        private const string SetupPlatformPaymentCurrencyCode = "SetupPlatformPaymentCurrencyCode";
        private const string SetupGooglePayGatewayJson = "SetupGooglePayGatewayJson";
        private const string SetupGooglePayAllowedAuthMethodsJson = "SetupGooglePayAllowedAuthMethodsJson";
        private const string SetupGooglePayAllowedCardNetworksJson = "SetupGooglePayAllowedCardNetworksJson";
        private const string SetupGooglePayMerchantName = "SetupGooglePayMerchantName";
        private const string SetupApplePayMerchantName = "merchant.melrivik.omni.scanpaygo";
        private const string SetupAudkenniClientID = "SetupAudkenniClientID";
        private const string SetupAudkenniSecret = "SetupAudkenniSecret";
        private const string SetupAudkenniBaseUrl = "SetupAudkenniBaseUrl";
        private const string SetupAudkenniRedirectUrl = "SetupAudkenniRedirectUrl";
        private const string SetupAudkenniMessageToUser = "SetupAudkenniMessageToUser";
        private const string SetupAudkenniLoginEnabled = "SetupAudkenniLoginEnabled";
        private const string SetupGoogleLoginEnabled = "SetupGoogleLoginEnabled";
        private const string SetupGoogleIosClientId = "SetupGoogleIosClientId";
        private const string SetupFacebookLoginEnabled = "SetupFacebookLoginEnabled";
        private const string SetupAppleLoginEnabled = "SetupAppleLoginEnabled";
        private const string SetupOpenGateEnabled = "SetupOpenGateEnabled";
        private const string SetupCloseGateEnabled = "SetupCloseGateEnabled";
        
        public SetupService(ISetupRepository repository)
        {
            // Settings need no setup here, since they are reached through the static
            // CrossSettings.Current.
            this.repository = repository;
        }

        /// <summary>
        /// Returns the repository's own object on success; settings are only read back when
        /// something in the try block throws.
        /// </summary>
        public ScanPayGoSetup GetScanPayGoSetup(string storeId)
        {
            // One try covers both the fetch and all the writes, so a failure in either takes the
            // same fallback path.
            try
            {
                // The profile id argument is always an empty string here, so storeId is the only
                // value that varies between calls.
                var result = repository.GetScanPayGoSetup("", storeId);

                // Enum fields are stored as their int values because the settings store keeps only
                // simple types; the fallback casts them back. A null result throws here, before
                // any write, and goes to the fallback; a throw on a later line leaves the keys
                // written so far updated while the rest keep their older values.
                CrossSettings.Current.AddOrUpdateValue(SetupCatalogType, (int)result.CatalogType);
                CrossSettings.Current.AddOrUpdateValue(SetupDefaultWebStore, result.DefaultWebStore);
                CrossSettings.Current.AddOrUpdateValue(SetupTermsAndConditionURL, result.TermsAndConditionURL);
                CrossSettings.Current.AddOrUpdateValue(SetupTermsAndConditionVersion, result.TermsAndConditionVersion);
                CrossSettings.Current.AddOrUpdateValue(SetupAllowedPaymentTypes, (int)result.AllowedPaymentTypes);
                CrossSettings.Current.AddOrUpdateValue(SetupCardPaymentType, (int)result.CardPaymentType);
                CrossSettings.Current.AddOrUpdateValue(SetupCheckStatusTimer, result.CheckStatusTimer);
                CrossSettings.Current.AddOrUpdateValue(SetupAllowAnonymousUser, result.AllowAnonymousUser);
                CrossSettings.Current.AddOrUpdateValue(SetupAddCardBeforeShopping, result.AddCardBeforeShopping);
                CrossSettings.Current.AddOrUpdateValue(SetupEnablePlatformPayment, result.EnablePlatformPayment);
                CrossSettings.Current.AddOrUpdateValue(SetupPlatformPaymentCountryCode, result.PlatformPaymentCountryCode);
                CrossSettings.Current.AddOrUpdateValue(SetupPlatformPaymentCurrencyCode, result.PlatformPaymentCurrencyCode);
                CrossSettings.Current.AddOrUpdateValue(SetupGooglePayGatewayJson, result.GooglePayGatewayJson);
                CrossSettings.Current.AddOrUpdateValue(SetupGooglePayAllowedAuthMethodsJson, result.GooglePayAllowedAuthMethodsJson);
                CrossSettings.Current.AddOrUpdateValue(SetupGooglePayAllowedCardNetworksJson, result.GooglePayAllowedCardNetworksJson);
                CrossSettings.Current.AddOrUpdateValue(SetupGooglePayMerchantName, result.GooglePayMerchantName);
                CrossSettings.Current.AddOrUpdateValue(SetupApplePayMerchantName, result.ApplePayMerchantName);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniClientID, result.AudkenniClientID);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniSecret, result.AudkenniSecret);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniBaseUrl, result.AudkenniBaseUrl);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniRedirectUrl, result.AudkenniRedirectUrl);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniMessageToUser, result.AudkenniMessageToUser);
                CrossSettings.Current.AddOrUpdateValue(SetupAudkenniLoginEnabled, result.AudkenniLoginEnabled);
                CrossSettings.Current.AddOrUpdateValue(SetupOpenGateEnabled, result.OpenGateEnabled);
                CrossSettings.Current.AddOrUpdateValue(SetupCloseGateEnabled, result.CloseGateEnabled);
                CrossSettings.Current.AddOrUpdateValue(SetupGoogleLoginEnabled, result.GoogleLoginEnabled);
                CrossSettings.Current.AddOrUpdateValue(SetupGoogleIosClientId, result.GoogleIosClientId);
                CrossSettings.Current.AddOrUpdateValue(SetupFacebookLoginEnabled, result.FacebookLoginEnabled);
                CrossSettings.Current.AddOrUpdateValue(SetupAppleLoginEnabled, result.AppleLoginEnabled);

                return result;
            }
            catch (Exception)
            {
                // A null or empty store id gets a default-constructed setup rather than cached
                // values, even when a cache exists.
                if (string.IsNullOrEmpty(storeId))
                {
                    return new ScanPayGoSetup();
                }
                // The catalog type key stands for the whole cache: if it exists, the setup is
                // rebuilt from settings, and any other key that is missing takes its default. The
                // keys hold no store id, so this returns the values last cached, whichever store
                // they came from.
                if (CrossSettings.Current.Contains(SetupCatalogType))
                {
                    // Each field reads its own key with a fallback default; for example, with no
                    // stored timer CheckStatusTimer comes back as 3000, the three enums default to
                    // SevenPlusOnline, CardPay and SafeT, flags to false and strings to empty.
                    return new ScanPayGoSetup()
                    {
                        CatalogType = (ScanPayGoCatalogType)CrossSettings.Current.GetValueOrDefault(SetupCatalogType, (int) ScanPayGoCatalogType.SevenPlusOnline),
                        DefaultWebStore = CrossSettings.Current.GetValueOrDefault(SetupDefaultWebStore, string.Empty),
                        TermsAndConditionURL = CrossSettings.Current.GetValueOrDefault(SetupTermsAndConditionURL, string.Empty),
                        TermsAndConditionVersion = CrossSettings.Current.GetValueOrDefault(SetupTermsAndConditionVersion, string.Empty),
                        AllowedPaymentTypes = (ScanPayGoPaymentType)CrossSettings.Current.GetValueOrDefault(SetupAllowedPaymentTypes, (int) ScanPayGoPaymentType.CardPay),
                        CardPaymentType = (ScanPayCardPaymentType)CrossSettings.Current.GetValueOrDefault(SetupCardPaymentType, (int) ScanPayCardPaymentType.SafeT),
                        CheckStatusTimer = CrossSettings.Current.GetValueOrDefault(SetupCheckStatusTimer, 3000),
                        AllowAnonymousUser = CrossSettings.Current.GetValueOrDefault(SetupAllowAnonymousUser, false),
                        AddCardBeforeShopping = CrossSettings.Current.GetValueOrDefault(SetupAddCardBeforeShopping, false),
                        EnablePlatformPayment = CrossSettings.Current.GetValueOrDefault(SetupEnablePlatformPayment, false),
                        PlatformPaymentCountryCode = CrossSettings.Current.GetValueOrDefault(SetupPlatformPaymentCountryCode, string.Empty),
                        PlatformPaymentCurrencyCode = CrossSettings.Current.GetValueOrDefault(SetupPlatformPaymentCurrencyCode, string.Empty),
                        GooglePayGatewayJson = CrossSettings.Current.GetValueOrDefault(SetupGooglePayGatewayJson, string.Empty),
                        GooglePayAllowedAuthMethodsJson = CrossSettings.Current.GetValueOrDefault(SetupGooglePayAllowedAuthMethodsJson, string.Empty),
                        GooglePayAllowedCardNetworksJson = CrossSettings.Current.GetValueOrDefault(SetupGooglePayAllowedCardNetworksJson, string.Empty),
                        GooglePayMerchantName = CrossSettings.Current.GetValueOrDefault(SetupGooglePayMerchantName, string.Empty),
                        ApplePayMerchantName = CrossSettings.Current.GetValueOrDefault(SetupApplePayMerchantName, string.Empty),
                        AudkenniClientID = CrossSettings.Current.GetValueOrDefault(SetupAudkenniClientID, string.Empty),
                        AudkenniSecret = CrossSettings.Current.GetValueOrDefault(SetupAudkenniSecret, string.Empty),
                        AudkenniBaseUrl = CrossSettings.Current.GetValueOrDefault(SetupAudkenniBaseUrl, string.Empty),
                        AudkenniRedirectUrl = CrossSettings.Current.GetValueOrDefault(SetupAudkenniRedirectUrl, string.Empty),
                        AudkenniMessageToUser = CrossSettings.Current.GetValueOrDefault(SetupAudkenniMessageToUser, string.Empty),
                        AudkenniLoginEnabled = CrossSettings.Current.GetValueOrDefault(SetupAudkenniLoginEnabled, false),
                        OpenGateEnabled = CrossSettings.Current.GetValueOrDefault(SetupOpenGateEnabled, false),
                        CloseGateEnabled = CrossSettings.Current.GetValueOrDefault(SetupCloseGateEnabled, false),
                        GoogleLoginEnabled = CrossSettings.Current.GetValueOrDefault(SetupGoogleLoginEnabled, false),
                        GoogleIosClientId = CrossSettings.Current.GetValueOrDefault(SetupGoogleIosClientId, string.Empty),
                        FacebookLoginEnabled = CrossSettings.Current.GetValueOrDefault(SetupFacebookLoginEnabled, false),
                        AppleLoginEnabled = CrossSettings.Current.GetValueOrDefault(SetupAppleLoginEnabled, false)
                    };
                }
                // Reached when a non-empty store id failed and nothing was ever cached; callers
                // must handle null here, unlike the blank setup returned for a missing store id.
                return null;
            }
        }

        /// <summary>
        /// Failures in the fetch and the writes are caught inside GetScanPayGoSetup, so awaiting
        /// this gives a fetched, cached or blank setup, or null.
        /// </summary>
        public async Task<ScanPayGoSetup> GetScanPayGoSetupAsync(string storeId)
        {
            return await Task.Run(() => GetScanPayGoSetup(storeId));
        }
    }
}
