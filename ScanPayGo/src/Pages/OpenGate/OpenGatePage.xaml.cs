/*
 * Picks what the shopper sees when the page appears, either an add-card prompt or a store view, by
 * toggling visibility flags on the OpenGateModel held in BindingContext. Every handler casts
 * BindingContext to OpenGateModel, so it must be one before the page appears or any control is
 * tapped. The store view checks location permission before loading stores. Picking a store,
 * opening it or leaving it pushes the QR code page with two boolean arguments once the model's
 * data load succeeds.
 */
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Base.Setup;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.OpenGate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenGatePage : ContentPage
    {
        public OpenGatePage()
        {
            InitializeComponent();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The add-card prompt is shown only when setup demands a card first and no saved cards
            // exist. In every other case the store view loads.
            if (ScanPayGoAppData.AppSetup.AddCardBeforeShopping)
            {
                var cardList = await CardPreferenceUtils.GetCardInfo();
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
        /// Hides both store views and the close-store option so only the add-card prompt remains
        /// visible.
        /// </summary>
        public void LoadAddCardView()
        {
            ((OpenGateModel)BindingContext).ShowListOfStores = false;
            ((OpenGateModel)BindingContext).ShowLocationBasedStore = false;
            ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = false;
            ((OpenGateModel)BindingContext).ShowAddCreditCard = true;
        }

        public async void LoadStoreView()
        {
            ((OpenGateModel)BindingContext).ShowAddCreditCard = false;
            
            // The close-store option follows the setup's CloseGateEnabled value, and
            // ShowLocationBasedStore re-applies the same rule.
            if (ScanPayGoAppData.AppSetup.CloseGateEnabled)
                ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = true;
            else
                ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = false;

            ((OpenGateModel)BindingContext).ShowLocationBasedStore = true;
            ((OpenGateModel)BindingContext).ShowListOfStores = false;

            // If permission is not yet granted, the permission request runs first. LoadStores is
            // then called whatever the user answers.
            var locationPermission = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            if (locationPermission == PermissionStatus.Granted)
            {
                ((OpenGateModel)BindingContext).LoadStores();
            }
            else
            {
                await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                ((OpenGateModel)BindingContext).LoadStores();
            }
        }
        async void SelectedStoreFromListTapped(object sender, ItemTappedEventArgs e)     
        {
            Store selectedStore = (e.Item as Store);
            ((OpenGateModel)BindingContext).SelectedStore = selectedStore;

            // Navigation happens only when the model reports that the app data loaded. On false
            // the page stays as it is.
            if (await ((OpenGateModel)BindingContext).LoadScanPayGoAppData())
            {
                // Passes { false, false }. LeaveStore differs only by passing true as the first
                // value.
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { false, false }), true);
            }
        }

        /// <summary>
        /// Switches from the store list back to the location-based view.
        /// </summary>
        void ShowLocationBasedStore(object sender, EventArgs e)
        {
            ((OpenGateModel)BindingContext).ShowListOfStores = false;
            ((OpenGateModel)BindingContext).ShowLocationBasedStore = true;

            if (ScanPayGoAppData.AppSetup.CloseGateEnabled)
                ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = true;
            else
                ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = false;
        }

        async void OpenStoreClicked(object sender, EventArgs e)
        {
            if (await ((OpenGateModel)BindingContext).LoadScanPayGoAppData())
            { 
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { false, false }), true);
            }
        }
        async void LeaveStore(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { true, false }), true);
        }
        /// <summary>
        /// Shows the list for picking a store and hides the location-based view and the close-store
        /// option.
        /// </summary>
        void SelectDifferentStore(object sender, EventArgs e)
        {
            ((OpenGateModel)BindingContext).ShowListOfStores = true;
            ((OpenGateModel)BindingContext).ShowLocationBasedStore = false;
            ((OpenGateModel)BindingContext).CloseStoreFeatureFlag = false;
        }

        /// <summary>
        /// Unlike the other pushes, no animation argument is passed here.
        /// </summary>
        async void AddCreditCard(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.LsPayAddCardPage));
        }
    }
}
