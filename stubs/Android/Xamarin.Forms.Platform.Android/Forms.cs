// Stand-in for the Xamarin.Forms Android platform: Forms.Init and the activity that loads the app.
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            HeadlessPlatform.Install();
            IsInitialized = true;
        }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application application;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.SetCurrentApplication(application);
            HeadlessPlatform.Sync();
        }

        protected override void OnStart()
        {
            base.OnStart();
            HeadlessPlatform.Dispatcher.Run(() => application?.SendStart());
        }
    }
}
