// Stand-in for the Xam.Plugins.Settings library: the settings interface the app reads and writes through.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        /// <summary>
        /// Answers defaultValue for a key that was never written.
        /// </summary>
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);

        bool Contains(string key);
    }
}
