// Stand-in for the Android platform (Android.OS): the saved state handed to an activity.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }
    }
}
