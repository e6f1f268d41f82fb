/*
 * Android renderer for the shared NoZoomControlMap view; once the Google map is ready it hides the
 * zoom buttons, the my-location button and the map toolbar, and leaves the rest of the default map
 * behaviour in place.
 */
using Android.Content;
using Android.Gms.Maps;
using Xamarin.Forms.Maps.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(MelriVik.Omni.Domain.DataModel.ScanPayGo.Components.NoZoomControlMap), typeof(ScanPayGo.Droid.Components.NoZoomControlMapRenderer))]
namespace ScanPayGo.Droid.Components
{
    public class NoZoomControlMapRenderer : MapRenderer
    {
        public NoZoomControlMapRenderer()
        { }

        public NoZoomControlMapRenderer(Context context) : base(context)
        { }

        protected override void OnMapReady(GoogleMap map)
        {
            // The base call runs first so the standard Xamarin map setup is done before these UI
            // settings are changed.
            base.OnMapReady(map);
            map.UiSettings.ZoomControlsEnabled = false;
            map.UiSettings.MyLocationButtonEnabled = false;
            map.UiSettings.MapToolbarEnabled = false;
        }
    }
}
