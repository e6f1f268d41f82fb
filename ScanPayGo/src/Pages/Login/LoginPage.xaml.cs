/*
 * Connects the login screen's controls to navigation. The return key moves from the user field to
 * the password field, then starts login. A successful login or a guest tap goes back to the root
 * page, and the forgot-password and create-account actions open pages built by PageGenerator. The
 * LoginModel in BindingContext does the login itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScanPayGo.Routing;

namespace ScanPayGo.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();
            this.UserField.ReturnCommand = new Command(() => { PasswordField.Focus(); });
            // The null event args are never read by LogInClicked.
            this.PasswordField.ReturnCommand = new Command(() => { LogInClicked(this, null); });
            ContinueAsAGuest();
            PasswordForgotten();
        }

        async public void LogInClicked(object sender, EventArgs eventArgs)
        {
            // BindingContext must already hold a LoginModel, or this cast throws.
            var model = (LoginModel)BindingContext;
            var loginSucessful = await model.Login();
            // A failed login leaves the page open, and nothing here reports the failure.
            if (loginSucessful)
            {
                await Navigation.PopToRootAsync();
            }
        }

        private void ContinueAsAGuest()
        {
            ContinueAsGuest.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PopToRootAsync();
                })
            });
        }

        private void PasswordForgotten()
        {
            ForgotPassword.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.ForgotPassword));
                })
            });
        }

        async void CreateAccountButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.CreateAccount));
        }
    }
}
