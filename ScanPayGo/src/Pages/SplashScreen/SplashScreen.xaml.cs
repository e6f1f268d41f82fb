/*
 * Hides the navigation bar and asks for camera permission when the page is built, asks for
 * location permission each time it appears, and then has the bound SplashScreenModel load app
 * data.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Svg.Forms;

namespace ScanPayGo.Pages.SplashScreen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPage
    {
        public SplashScreen()
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            AskForPermission();
        } 

        public async void AskForPermission()
        {
            await Permissions.RequestAsync<Permissions.Camera>();
        }

        protected async override void OnAppearing()
        {
           
            base.OnAppearing();
            // The result of the request is not checked, so LoadAppData runs whether or not
            // location was granted.
            await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            ((SplashScreenModel)BindingContext).LoadAppData();
        }
    }
}
