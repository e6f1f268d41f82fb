/*
 * Wraps the Settings plugin's per-device key-value store with typed getters and setters for
 * strings and booleans, and names the keys the app stores under.
 */
using Plugin.Settings;

namespace ScanPayGo.Utils
{
    public class PreferenceUtils
    {
        public const string WelcomeScreenShown = "WelcomeScreenShown";
        public const string ScanDirectlyToBasket = "ScanDirectlyToBasket";
        public const string LoadTabs = "LoadTabs";

        public const string ServerUrl = "ServerUrl";
        public const string LsKey = "LsKey";
        /// <summary>
        /// The stored key is "LOY", not the constant's name.
        /// </summary>
        public const string PaymentWithLoyaltyPoints = "LOY";
        public const string BrainTreeCustomerId = "BrainTreeCustomerId";
        public const string TermsAndConditionVersion = "TermsAndConditionVersion";
        public const string PrivacyPolicyVersion = "PrivacyPolicyVersion";
        public const string StartScanning = "StartScanning";

        public static string GetString(string key, string defaultValue = "")
        {
            // Returns defaultValue when the key has never been set; strings default to an empty
            // string and booleans to false.
            return CrossSettings.Current.GetValueOrDefault(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            // Overwrites any existing value under the same key.
            CrossSettings.Current.AddOrUpdateValue(key, value);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return CrossSettings.Current.GetValueOrDefault(key, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            CrossSettings.Current.AddOrUpdateValue(key, value);
        }
    }
}
