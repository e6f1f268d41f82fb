// Stand-in for Xamarin.Essentials: the key/value files in the app data folder behind Preferences and SecureStorage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// One JSON object of string values per file; every call reads the file afresh, so a new app
    /// data folder starts empty.
    /// </summary>
    internal class JsonFileStore
    {
        private static readonly object fileLock = new object();

        private readonly string fileName;

        public JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        public string Get(string key)
        {
            CheckKey(key);
            lock (fileLock)
            {
                return Read().TryGetValue(key, out string value) ? value : null;
            }
        }

        public bool Contains(string key)
        {
            CheckKey(key);
            lock (fileLock)
            {
                return Read().ContainsKey(key);
            }
        }

        public void Set(string key, string value)
        {
            CheckKey(key);
            lock (fileLock)
            {
                Dictionary<string, string> values = Read();
                values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            CheckKey(key);
            lock (fileLock)
            {
                Dictionary<string, string> values = Read();
                bool removed = values.Remove(key);
                if (removed)
                {
                    Write(values);
                }

                return removed;
            }
        }

        private string FilePath => Path.Combine(FileSystem.AppDataDirectory, fileName);

        private Dictionary<string, string> Read()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        private void Write(Dictionary<string, string> values)
        {
            // Values land in the file as plain indented JSON, while the SecureStorage of
            // Xamarin.Essentials encrypts them with the platform keystore or keychain.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }
    }
}
