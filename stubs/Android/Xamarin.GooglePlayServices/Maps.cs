// Stand-in for Google Play services (Android.Gms.Maps): the Google map and its UI settings.
namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public UiSettings UiSettings { get; } = new UiSettings();
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;

        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool MapToolbarEnabled { get; set; } = true;
    }
}
