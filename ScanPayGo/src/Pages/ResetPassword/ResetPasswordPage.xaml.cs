/*
 * Runs the password reset from its button and pops back once the model reports success; on failure
 * the page stays.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ResetPassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage()
        {
            InitializeComponent();
        }

        async void ResetPasswordClicked(object sender, EventArgs e)
        {
            if (await ((ResetPasswordModel)BindingContext).ResetPassword())
            {
                // ForgottPasswordPage put this page in its own place, so popping returns to the
                // page that asked for the reset.
                await Navigation.PopAsync();
            }
        }
    }
}
