/*
 * Account-creation form code-behind: defaults receipts to email, moves focus between entries on
 * Return, and closes the page only after a successful create.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.CreateAccount {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateAccountPage : ContentPage {

        public CreateAccountPage() {
            // Must run before the cast below, which relies on the binding context set by the XAML.
            InitializeComponent();
            ((CreateAccountModel)BindingContext).SendReceiptByEmail = true;

            CreateAccountUsername.ReturnCommand = new Command(() => CreateAccountEmail.Focus());
            CreateAccountEmail.ReturnCommand = new Command(() => CreateAccountNewPassword.Focus());
            CreateAccountNewPassword.ReturnCommand = new Command(() => CreateAccountNewPasswordConfirmation.Focus());
        }

        private async void CreateAccount(object sender, EventArgs e) {
            // On false the page stays open.
            if (await ((CreateAccountModel)BindingContext).CreateAccountAsync()) {
                // Close page
                await Navigation.PopAsync();
            }
        }
    }
}
