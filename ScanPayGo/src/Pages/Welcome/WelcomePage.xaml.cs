using System;
using ScanPayGo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Welcome
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On the last item the walkthrough is marked as shown and the page pops back to the splash
        /// screen, which then carries on with the start.
        /// </summary>
        async void NextButtonClicked(object sender, EventArgs e)
        {
            if (((WelcomeModel)BindingContext).IsLastItem(WelcomeCarousel.Position))
            {
                PreferenceUtils.SetBool(PreferenceUtils.WelcomeScreenShown, true);
                await Navigation.PopAsync();
            }
            else
            {
                WelcomeCarousel.Position++;
            }
        }
    }
}
