/*
 * Code-behind for a settings screen whose handlers cast BindingContext to SettingsViewModel, so it
 * must be set to one. Saving stores the URL, clears data, re-runs commerce setup, then restarts at
 * the splash screen.
 */
using System;
using ScanPayGo.Routing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace ScanPayGo.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        void PingButton_OnClicked(object sender, EventArgs e)
        {
            ((SettingsViewModel)BindingContext).Ping();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void SaveButton_OnClicked(object sender, EventArgs e)
        {
            ((SettingsViewModel)BindingContext).SaveCurrentUrl();
            ((SettingsViewModel)BindingContext).ClearData();

            App.InitCommerceService();

            // Replacing MainPage drops the whole navigation stack, so Back cannot return here.
            Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.SplashScreen));
        }

        void LogItem_OnClicked(object sender, EventArgs e)
        {
            // Not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(PageGenerator.GetPage(PageType.LogPage));
        }
    }
}
