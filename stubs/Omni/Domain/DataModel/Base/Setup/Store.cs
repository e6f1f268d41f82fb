// Stand-in for the maker's client framework: a store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base.Retail;

namespace MelriVik.Omni.Domain.DataModel.Base.Setup
{
    public class Store
    {
        private const double EarthRadiusKm = 6371.0;

        public enum DistanceType
        {
            Km = 0,
            Kilometers = 1,
            Driving = 2
        }

        public class Position
        {
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }

        public string Id { get; set; }
        public string Description { get; set; }
        public string Phone { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Kilometres from the shopper; set by the app, not by the service.
        /// </summary>
        public double Distance { get; set; }

        public bool IsClickAndCollect { get; set; }
        public Address Address { get; set; } = new Address();
        public Currency Currency { get; set; }
        public List<StoreHours> StoreHours { get; set; } = new List<StoreHours>();

        /// <summary>
        /// The opening days, one a line, in the order of FormatStoreHoursOpen.
        /// </summary>
        public string FormatStoreHoursName
        {
            get
            {
                var names = CultureInfo.CurrentCulture.DateTimeFormat;
                return string.Join(Environment.NewLine, OrderedHours().Select(x => names.GetDayName(x.DayOfWeek)));
            }
        }

        /// <summary>
        /// The opening times, one a line, e.g. "08:00 - 22:00".
        /// </summary>
        public string FormatStoreHoursOpen
        {
            get
            {
                return string.Join(Environment.NewLine, OrderedHours().Select(x => x.OpenFrom.ToString(@"hh\:mm") + " - " + x.OpenTo.ToString(@"hh\:mm")));
            }
        }

        private IEnumerable<StoreHours> OrderedHours()
        {
            // Monday first: DayOfWeek counts from Sunday, so Sunday is moved to the end.
            return (StoreHours ?? new List<StoreHours>()).OrderBy(x => ((int)x.DayOfWeek + 6) % 7);
        }

        /// <summary>
        /// Great-circle (haversine) distance in kilometres between two points. No road network is
        /// known here, so Driving also gives the straight-line distance.
        /// </summary>
        public double CalculateDistance(Position from, Position to, DistanceType type)
        {
            if (from == null || to == null)
                return 0;

            double lat1 = ToRadians(from.Latitude);
            double lat2 = ToRadians(to.Latitude);
            double deltaLat = ToRadians(to.Latitude - from.Latitude);
            double deltaLon = ToRadians(to.Longitude - from.Longitude);

            double a = Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return EarthRadiusKm * c;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
