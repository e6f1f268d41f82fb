// Stand-in for Shiny on Android: the hooks that the application and the activity call, which start Shiny with the app's startup.
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace Shiny
{
    public static class AndroidHooks
    {
        /// <summary>
        /// Builds Shiny's services from the startup for this application.
        /// </summary>
        public static void ShinyOnCreate(Application application, ShinyStartup startup)
        {
            ShinyHost.Init(new AndroidPlatform(application), startup);
        }

        public static void ShinyOnCreate(Activity activity)
        {
        }

        public static void ShinyOnRequestPermissionsResult(Activity activity, int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public static void ShinyOnNewIntent(Activity activity, Intent intent)
        {
        }
    }

    public class AndroidPlatform : IPlatform
    {
        public AndroidPlatform(Application application)
        {
            AppContext = application;
        }

        public Application AppContext { get; }
    }
}
