// Stand-in for the Android platform (Android.OS): the saved state handed to an activity, and what the device says it is.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value as string : null;
        }

        public string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;
        }

        public void PutObject(string key, object value)
        {
            values[key] = value;
        }

        public object GetObject(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }
    }

    /// <summary>
    /// The device and model names come from the host's --device and --model.
    /// </summary>
    public static class Build
    {
        public static string Device { get; set; } = "emu64x";

        public static string Model { get; set; } = "sdk_gphone64_x86_64";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Tiramisu = 33
    }
}
