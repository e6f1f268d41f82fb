// Stand-in for the Xam.Plugins.Settings library: the app's settings, kept in settings.json in the app data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();
    }

    /// <summary>
    /// One JSON object in settings.json, in the folder the host names in the app context
    /// ("AppDataDirectory") or else ScanPayGo under the user's local application data. Every call
    /// reads the file afresh, so a new folder starts with no settings. Writing null removes the key,
    /// so its readers get their default.
    /// </summary>
    internal class JsonFileSettings : ISettings
    {
        private static readonly object fileLock = new object();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            CheckKey(key);
            lock (fileLock)
            {
                return Read().TryGetValue(key, out JsonElement value) ? value.Deserialize<T>() : defaultValue;
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            CheckKey(key);
            lock (fileLock)
            {
                Dictionary<string, JsonElement> values = Read();
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = JsonSerializer.SerializeToElement(value);
                }

                Write(values);
                return true;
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

        private static string FilePath
        {
            get
            {
                string directory = AppContext.GetData("AppDataDirectory") as string;
                if (string.IsNullOrEmpty(directory))
                {
                    directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ScanPayGo");
                }

                Directory.CreateDirectory(directory);
                return Path.Combine(directory, "settings.json");
            }
        }

        private static Dictionary<string, JsonElement> Read()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, JsonElement>();
            }

            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonElement>();
        }

        private static void Write(Dictionary<string, JsonElement> values)
        {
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
