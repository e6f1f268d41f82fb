/*
 * Shows either the terms and conditions or the privacy policy in a web view, chosen by the mode
 * given to the constructor, and records the user's acceptance. The constructor fills the bound
 * model's title and URL for that mode. Ticking the checkbox enables the confirm button, and
 * confirming stores the current version from app setup under that mode's preference key, then
 * leaves the page. The loading overlay is hidden once the web view finishes navigating.
 */
using System;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.TermsAndConditions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsAndConditionPage : ContentPage
    {
        public enum UserConditionPageMode
        {
            TermsAndConditions,
            PrivacyPolicy
        }
        /// <summary>
        /// Set once in the constructor and read again on confirm, so the document shown and the
        /// version saved always follow the same mode.
        /// </summary>
        private readonly UserConditionPageMode mode;

        public TermsAndConditionPage(UserConditionPageMode mode)
        {
            this.mode = mode;

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Runs after InitializeComponent because the casts read BindingContext, which must
            // already be a TermsAndConditionModel.
            if (mode == UserConditionPageMode.TermsAndConditions)
            {
                ((TermsAndConditionModel)BindingContext).Title = AppResources.ResourceManager.GetString("TermsAndConditionPage_AgreeTermsTitle");
                ((TermsAndConditionModel)BindingContext).Url = ScanPayGoAppData.AppSetup.TermsAndConditionURL;
            }
            else if (mode == UserConditionPageMode.PrivacyPolicy)
            {
                ((TermsAndConditionModel)BindingContext).Title = AppResources.ResourceManager.GetString("TermsAndConditionPage_PrivacyPolicyTitle");
                ((TermsAndConditionModel)BindingContext).Url = ScanPayGoAppData.AppSetup.PrivacyPolicyURL;
            }
        }

        void ConfirmTermsAndConditions(Object sender, CheckedChangedEventArgs e)
        {
            // The button follows the checkbox, so confirming is only possible while it is ticked.
            ConfirmButton.IsEnabled = e.Value;
        }

        async void ConfirmButton_OnPressed(object sender, EventArgs e)
        {
            if (mode == UserConditionPageMode.TermsAndConditions)
            {
                PreferenceUtils.SetString(PreferenceUtils.TermsAndConditionVersion, ScanPayGoAppData.AppSetup.TermsAndConditionVersion);
            } else if (mode == UserConditionPageMode.PrivacyPolicy)
            {
                PreferenceUtils.SetString(PreferenceUtils.PrivacyPolicyVersion, ScanPayGoAppData.AppSetup.PrivacyPolicyVersion);
            }
            // Pops with animation only after the version has been stored.
            await Navigation.PopAsync(true);
        }

        void AgreeToTermsAndConditions(Object sender, EventArgs e)
        {
            // Flips the checkbox and sets the button to the new state in one step, keeping the two
            // in step.
            if (CheckBoxChecked.IsChecked)
            {
                CheckBoxChecked.IsChecked = false;
                ConfirmButton.IsEnabled = false;
            }
            else
            {
                CheckBoxChecked.IsChecked = true;
                ConfirmButton.IsEnabled = true;
            }
        }

        void WebView_OnNavigated(System.Object sender, WebNavigatedEventArgs e)
        {
            // Hidden whatever e.Result reports, so the overlay also goes away when loading fails.
            LoadingView.IsVisible = false;
        }
    }
}
