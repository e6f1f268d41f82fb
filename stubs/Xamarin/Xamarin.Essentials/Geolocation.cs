// Stand-in for Xamarin.Essentials: the device's position, which the host gives as "LAT,LON" in the app context ("Location").
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default,
        Medium
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Answers null when the device has no position.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            cancelToken.ThrowIfCancellationRequested();
            // The request's accuracy and timeout go unused and the answer is immediate, unlike
            // Xamarin.Essentials, which asks the device for a fix within that timeout.
            return Task.FromResult(CurrentLocation());
        }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            // This is the same reading as GetLocationAsync, not an earlier cached fix.
            return Task.FromResult(CurrentLocation());
        }

        private static Location CurrentLocation()
        {
            string setting = AppContext.GetData("Location") as string;
            if (string.IsNullOrWhiteSpace(setting))
            {
                return null;
            }

            string[] parts = setting.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                throw new FormatException("The location \"" + setting + "\" is not LAT,LON.");
            }

            return new Location(latitude, longitude);
        }
    }
}
