/*
 * Shows the store list and starts the bound StoreModel loading and sorting stores when the page is
 * built. Tapping a store saves it as the selected store and goes back.
 */
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using ScanPayGo.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.StoresMap
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoresPage : ContentPage
    {
        public StoresPage()
        {
            Title = Strings.AppResources.StorePage_Stores;
            InitializeComponent();

            ((StoreModel)BindingContext).LoadStoresAsync();
        }

        async void StoreMapTapped(object sender, ItemTappedEventArgs e)
        {
            // ItemIndex is used directly on AppData.Stores, so it assumes the list shown is that
            // same list in the same order.
            AppData.SelectedStore = AppData.Stores[e.ItemIndex];
            await Navigation.PopAsync();
        }
    }
}
