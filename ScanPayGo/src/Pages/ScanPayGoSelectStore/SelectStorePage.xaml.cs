/*
 * Code-behind for a store-selection page. On appearing it shows either an add-card prompt or the
 * location-based store view, and it switches the app to the scanner once a store's app data loads.
 * All state lives in the ScanPayGoSelectStoreModel binding context: handlers set its visibility
 * flags and call its DistanceFromStore, DisplayListOfStores and LoadScanPayGoAppData methods.
 * BindingContext must already be that model, because every handler casts it with as and then uses
 * it directly.
 */
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ScanPayGoSelectStore
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectStorePage : ContentPage
    {
        public SelectStorePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so returning from the add-card page checks the saved cards
        /// again.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as ScanPayGoSelectStoreModel).ShowShowListOfStores = false;

            if (ScanPayGoAppData.AppSetup.AddCardBeforeShopping)
            {
                var cardList = await CardPreferenceUtils.GetCardInfo();

                // An empty card list means a card must be added before shopping; one or more cards
                // goes straight to the store view.
                if (cardList.Count == 0)
                {
                    LoadAddCardView();
                }
                else
                {
                    LoadStoreView();
                }
            }
            else
            {
                LoadStoreView();
            }
        }

        /// <summary>
        /// Async void, so OnAppearing does not wait for the distance lookup. The add-card view is
        /// hidden only after the lookup finishes.
        /// </summary>
        private async void LoadStoreView()
        {
            await (BindingContext as ScanPayGoSelectStoreModel).DistanceFromStore();

            (BindingContext as ScanPayGoSelectStoreModel).ShowAddCreditCard = false;
        }

        /// <summary>
        /// Clears the store-related flags so that only the add-card prompt is shown.
        /// </summary>
        private void LoadAddCardView()
        {
            (BindingContext as ScanPayGoSelectStoreModel).ShowAddCreditCard = true;
            (BindingContext as ScanPayGoSelectStoreModel).ShowImages = false;
            (BindingContext as ScanPayGoSelectStoreModel).InRangeOfStore = false;
            (BindingContext as ScanPayGoSelectStoreModel).StoreFound = false;
        }

        private async void SelectedStoreFromListTapped(object sender, ItemTappedEventArgs e)
        {
            // Stores the tapped store in the model first, because LoadScanPayGoAppData works from
            // the model's state.
            var store = e.Item as Store;

            (BindingContext as ScanPayGoSelectStoreModel).SelectedStore = store;

            // If loading fails, the page stays as it is. If it succeeds, MainPage is replaced,
            // which discards this page's navigation stack.
            if (await (BindingContext as ScanPayGoSelectStoreModel).LoadScanPayGoAppData())
            {
                // Resets the StartScanning preference to false before the scanner page opens.
                PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.ScanPayGoScanner, null));
            }
        }

        private async void OpenStoreClicked(object sender, System.EventArgs e)
        {
            // Loads data for whatever store the model already holds, unlike the list tap, which
            // sets one first.
            if (await (BindingContext as ScanPayGoSelectStoreModel).LoadScanPayGoAppData())
            {
                PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.ScanPayGoScanner, null));
            }
        }

        private void SelectDifferentStore(object sender, System.EventArgs e)
        {
            (BindingContext as ScanPayGoSelectStoreModel).DisplayListOfStores();
        }

        private async void ShowLocationBasedStore(object sender, System.EventArgs e)
        {
            await (BindingContext as ScanPayGoSelectStoreModel).DistanceFromStore();

            (BindingContext as ScanPayGoSelectStoreModel).ShowShowListOfStores = false;
        }

        private async void RefreshLocation(object sender, System.EventArgs e)
        {
            (BindingContext as ScanPayGoSelectStoreModel).IsLoading = true;

            (BindingContext as ScanPayGoSelectStoreModel).StoreFound = false;

            await (BindingContext as ScanPayGoSelectStoreModel).DistanceFromStore();
        }

        private async void AddCreditCardButton(object sender, EventArgs e)
        {
            // Pushes the page onto the current MainPage's stack, so going back brings OnAppearing
            // to run again.
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.LsPayAddCardPage, new object[0]));
        }
    }
}
