/*
 * Shows the login choices: a standard login page, a second routed login page, and Google, Facebook
 * and (on iOS only) Apple sign-in. Platform login services come from DependencyService. Their
 * success and failure events are subscribed while the page is visible, and successful results go
 * to the SelectLoginModel in BindingContext. The isLoggingIn flag keeps the handlers attached if
 * the page disappears during a social login, so the result still arrives.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLoginPage : ContentPage
    {
        IFacebookLoginService facebookLoginService;
        IGoogleLoginService googleLoginService;
        IAppleLoginService appleLoginService;

        /// <summary>
        /// Stops OnAppearing from adding the same handlers twice while they are still attached.
        /// </summary>
        bool isSubscribed;
        /// <summary>
        /// Set by the Google button handler and cleared by every success or failure handler. While
        /// it is true, OnDisappearing leaves the handlers attached.
        /// </summary>
        bool isLoggingIn;

		public SelectLoginPage()
		{
			InitializeComponent();

            googleLoginService = DependencyService.Get<IGoogleLoginService>();
            facebookLoginService = DependencyService.Get<IFacebookLoginService>();

            // The Apple service is resolved only on iOS. Elsewhere appleLoginService stays null,
            // so every use of it sits behind this same platform check.
            if (Device.RuntimePlatform == Device.iOS)
            {
                appleLoginService = DependencyService.Get<IAppleLoginService>();
                AppleLoginButton.SetLoginService(appleLoginService);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Skipped while a login is running, because OnDisappearing then kept the handlers and
            // isSubscribed is still true.
            if (!isLoggingIn && !isSubscribed)
            {
                googleLoginService.OnLoginSuccess += GoogleLoginServiceOnOnLoginSuccess;
                googleLoginService.OnLoginFailure += GoogleLoginServiceOnOnLoginFailure;

                facebookLoginService.OnLoginSuccess += FacebookLoginServiceOnOnLoginSuccess;
                facebookLoginService.OnLoginFailure += FacebookLoginServiceOnOnLoginFailure;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    appleLoginService.OnLoginSuccess += AppleLoginServiceOnOnLoginSuccess;
                    appleLoginService.OnLoginFailure += AppleLoginServiceOnOnLoginFailure;
                }
                isSubscribed = true;
            }
        }

        protected override void OnDisappearing()
        {
            // A running login keeps its handlers so the result still reaches this page.
            // isSubscribed stays true so the next OnAppearing won't add them again.
            if (!isLoggingIn)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    appleLoginService.OnLoginSuccess -= AppleLoginServiceOnOnLoginSuccess;
                    appleLoginService.OnLoginFailure -= AppleLoginServiceOnOnLoginFailure;
                }
                googleLoginService.OnLoginSuccess -= GoogleLoginServiceOnOnLoginSuccess;
                googleLoginService.OnLoginFailure -= GoogleLoginServiceOnOnLoginFailure;

                facebookLoginService.OnLoginSuccess -= FacebookLoginServiceOnOnLoginSuccess;
                facebookLoginService.OnLoginFailure -= FacebookLoginServiceOnOnLoginFailure;
                isSubscribed = false;
            }

            base.OnDisappearing();
        }

        async void NormalLoginButtonClicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.LoginPage));
        }

        async void RafraenSkilriki_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.RafraenSkilrikiLogin));
        }

        void GoogleLoginButtonClicked(object sender, System.EventArgs e)
        {
            // Set before Login so any OnDisappearing during the sign-in flow keeps the handlers.
            isLoggingIn = true;
            googleLoginService.Login();
        }

        async void GoogleLoginServiceOnOnLoginSuccess(object sender, GoogleLoginEventArgs e)
        {
            // Cleared first so a later OnDisappearing detaches the handlers normally.
            isLoggingIn = false;
            ((SelectLoginModel)BindingContext).SocialMediaLogin("Google", e.UserName, e.Email, e.Name);
        }

        void GoogleLoginServiceOnOnLoginFailure(object sender, string e)
        {
            // A failure only clears the flag. The error string is not used.
            isLoggingIn = false;
        }

        async void FacebookLoginServiceOnOnLoginSuccess(object sender, FacebookLoginEventArgs e)
        {
            // Facebook passes its Id as the second argument, where Google and Apple pass UserName.
            isLoggingIn = false;
            ((SelectLoginModel)BindingContext).SocialMediaLogin("Facebook", e.Id, e.Email, e.Name);
        }

        void FacebookLoginServiceOnOnLoginFailure(object sender, string e)
        {
            isLoggingIn = false;
        }

        void AppleLoginServiceOnOnLoginSuccess(object sender, AppleLoginEventArgs e)
        {
            isLoggingIn = false;
            ((SelectLoginModel)BindingContext).SocialMediaLogin("Apple", e.UserName, e.Email, e.Name);
        }

        void AppleLoginServiceOnOnLoginFailure(object sender, string e)
        {
            isLoggingIn = false;
        }
    }
}
