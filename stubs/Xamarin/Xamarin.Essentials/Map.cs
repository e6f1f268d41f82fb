// Stand-in for Xamarin.Essentials: opening the maps app at a place, which here is told on standard output and to listeners.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        /// <summary>
        /// Raised with the line "map: NAME LAT,LON" each time a place is opened.
        /// </summary>
        public static event EventHandler<string> Opened;

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            string text = string.Format(CultureInfo.InvariantCulture, "map: {0} {1},{2}", options?.Name, location.Latitude, location.Longitude);
            Console.Out.WriteLine(text);
            Opened?.Invoke(null, text);
            return Task.CompletedTask;
        }
    }
}
