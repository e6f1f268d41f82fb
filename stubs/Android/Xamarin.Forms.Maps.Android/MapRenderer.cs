// Stand-in for the Xamarin.Forms.Maps Android platform: FormsMaps.Init and the map renderer, whose Google map is ready as soon as it has its map view.
using Android.App;
using Android.Gms.Maps;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using AContext = Android.Content.Context;
using AView = Android.Views.View;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, AView>
    {
        public MapRenderer(AContext context)
            : base(context)
        {
        }

        public MapRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                SetNativeControl(new AView(Context));
                OnMapReady(new GoogleMap());
            }
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
        }
    }
}
