// Stand-in for the Shiny.Beacons library: beacon ranging, which finds no beacons on this device.
using System;
using System.Reactive.Linq;
using Microsoft.Extensions.DependencyInjection;
using Shiny.Beacons;

namespace Shiny
{
    public static class BeaconServiceCollectionExtensions
    {
        public static void UseBeaconRanging(this IServiceCollection services)
        {
            services.AddSingleton<IBeaconRangingManager, BeaconRangingManager>();
        }
    }
}

namespace Shiny.Beacons
{
    public interface IBeaconRangingManager
    {
        IObservable<Beacon> WhenBeaconRanged(BeaconRegion region);
    }

    public class BeaconRegion
    {
        public BeaconRegion(string identifier, Guid uuid, ushort? major = null, ushort? minor = null)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new ArgumentException("A beacon region needs an identifier", nameof(identifier));
            }

            if (major == null && minor != null)
            {
                throw new ArgumentException("A beacon region with a minor needs a major", nameof(minor));
            }

            Identifier = identifier;
            Uuid = uuid;
            Major = major;
            Minor = minor;
        }

        public string Identifier { get; }

        public Guid Uuid { get; }

        public ushort? Major { get; }

        public ushort? Minor { get; }
    }

    public class Beacon
    {
        public Beacon(Guid uuid, ushort major, ushort minor, Proximity proximity)
        {
            Uuid = uuid;
            Major = major;
            Minor = minor;
            Proximity = proximity;
        }

        public Guid Uuid { get; }

        public ushort Major { get; }

        public ushort Minor { get; }

        public Proximity Proximity { get; }
    }

    public enum Proximity
    {
        Unknown,
        Immediate,
        Near,
        Far
    }

    /// <summary>
    /// This device has no Bluetooth radio, so a ranging stays open and reports no beacon until
    /// its subscriber disposes of it.
    /// </summary>
    internal class BeaconRangingManager : IBeaconRangingManager
    {
        public IObservable<Beacon> WhenBeaconRanged(BeaconRegion region)
        {
            if (region == null)
            {
                throw new ArgumentNullException(nameof(region));
            }

            return Observable.Never<Beacon>();
        }
    }
}
