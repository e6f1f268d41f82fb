// Stand-in for Xamarin.Essentials: the app's plain settings, kept in preferences.json in the app data folder.
namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly JsonFileStore store = new JsonFileStore("preferences.json");

        public static string Get(string key, string defaultValue)
        {
            return store.Contains(key) ? store.Get(key) : defaultValue;
        }

        /// <summary>
        /// Setting null removes the key, so the next Get answers its default.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                store.Remove(key);
            }
            else
            {
                store.Set(key, value);
            }
        }
    }
}
