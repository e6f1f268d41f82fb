/*
 * Switches one button between sending a logged-out user to a login screen and logging a logged-in
 * user out. The view-model's login state is refreshed on construction, after logout and on each
 * appearance. Logout clears the stored token and shared AppData fields, then broadcasts
 * "LoadTabs".
 */
using ScanPayGo.Pages.More;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.More
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            // The BindingContext casts in this class rely on the XAML having set it to a MoreModel
            // here.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            ((MoreModel)BindingContext).CheckIfUserLoggedIn();
        }

        private void LogInButtonClicked(object sender, System.EventArgs e)
        {
            if (AppData.UserLoggedOn == null)
            {
                // Any social provider takes priority over Audkenni, which takes priority over the
                // plain login page.
                if (MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup.GoogleLoginEnabled || MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup.FacebookLoginEnabled || MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup.AppleLoginEnabled)
                {
                    Navigation.PushAsync(PageGenerator.GetPage(PageType.SelectLoginPage));
                }
                else if (MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup.AudkenniLoginEnabled)
                {
                    Navigation.PushAsync(PageGenerator.GetPage(PageType.RafraenSkilrikiLogin));
                }
                else
                {
                    Navigation.PushAsync(PageGenerator.GetPage(PageType.LoginPage));
                }
            }
            else
            {
                // Logout path: removes the persisted token and clears the user, offers and basket
                // card in AppData.
                SecureStorage.Remove("user_Token");
                AppData.UserLoggedOn = null;
                AppData.PublishedOffers = null;
                AppData.Basket.CardId = null;
                ((MoreModel)BindingContext).CheckIfUserLoggedIn();
                MessagingCenter.Send<Page>(this, "LoadTabs");
            }
        }


        protected override void OnAppearing()
        {
            // Re-checked on each appearance, because login happens on pages pushed from here.
            if (AppData.UserLoggedOn == null)
            {
                MyHistory.IsVisible = false;
            }
            else
            {
                MyHistory.IsVisible = true;
            }
            ((MoreModel)BindingContext).CheckIfUserLoggedIn();
            base.OnAppearing();
        }
    }
}
