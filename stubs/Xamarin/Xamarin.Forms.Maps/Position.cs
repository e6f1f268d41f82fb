// Stand-in for the Xamarin.Forms.Maps library: a point on the earth in degrees.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        /// <summary>
        /// Latitude is held to -90..90 and longitude to -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
