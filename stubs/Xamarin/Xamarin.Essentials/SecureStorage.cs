// Stand-in for Xamarin.Essentials: the app's secret values (tokens, saved cards), kept in securestorage.json in the app data folder.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly JsonFileStore store = new JsonFileStore("securestorage.json");

        /// <summary>
        /// Answers null for a key that was never set.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(store.Get(key));
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return store.Remove(key);
        }
    }
}
