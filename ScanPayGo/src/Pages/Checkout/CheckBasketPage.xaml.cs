/*
 * Shows a sales entry for checking through the page's CheckBasketModel, whose timer runs only
 * while the page is visible. The Done button and the hardware back button both finish the visit:
 * the basket is cleared, the user moves to the survey or home, and the stored basket is deleted.
 */
using System;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBasketPage : ContentPage
    {
        public CheckBasketPage (SalesEntry salesEntry)
        {
            InitializeComponent ();
            ((CheckBasketModel)BindingContext).SalesEntry = salesEntry;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((CheckBasketModel)BindingContext).CreateTimer();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((CheckBasketModel)BindingContext).StopTimer();
        }

        protected override bool OnBackButtonPressed()
        {
            Done();
            // Returning true cancels the default back navigation, so leaving always goes through
            // Done.
            return true;
        }

        void Done_OnClicked(object sender, EventArgs e)
        {
            Done();
        }

        async void Done()
        {
            AppData.Basket.Clear();

            if (AppData.ScanPayGoAppSetup.CustomerSurveyEnabled)
            {
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.ExperiencePage));
            }
            else
            {
                // Replacing the main page drops the whole checkout navigation stack.
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));    
            }      
            await new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().DeleteBasket();
        }
    }
}
