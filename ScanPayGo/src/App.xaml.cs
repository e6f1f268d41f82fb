/*
 * Sets up the Xamarin.Forms application by loading its XAML, initializing the Material library and
 * setting Android keyboard handling. It then configures the commerce web service from saved
 * preferences and shows the splash screen inside a navigation stack.
 */
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using XF.Material.Forms;

namespace ScanPayGo
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();
            Material.Init(this);
            // Resize makes the Android window shrink when the soft keyboard opens, so input fields
            // are not hidden behind it.
            On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            // Runs before the splash screen is built, so it loads the setup from the configured
            // service.
            InitCommerceService();
            // NavigationPage gives the splash screen a navigation stack that later pages can be
            // pushed onto.
            MainPage = new NavigationPage(PageGenerator.GetPage(PageType.SplashScreen, null));
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        public static void InitCommerceService()
        {
            // When no server URL has been saved, the demo endpoint is used.
            var serverUrl = PreferenceUtils.GetString(PreferenceUtils.ServerUrl, "http://demo.example/commerceservice/ucjson.svc");
            var lsKey = PreferenceUtils.GetString(PreferenceUtils.LsKey, string.Empty);
            // The stored URL and key are passed to the shared web-service utility for the
            // ScanPayGo app type.
            MelriVik.Omni.Infrastructure.Data.Omniservice.Utils.Utils.InitWebService("", MelriVik.Omni.Infrastructure.Data.Omniservice.Utils.Utils.AppType.ScanPayGo, serverUrl, lsKey, 0, "en");
        }
    }
}
