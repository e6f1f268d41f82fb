/*
 * Code-behind for a page where items are added to a shopping list by text search, barcode scan,
 * browsing hierarchy points, or creating a free-text item. Every handler casts the page's
 * BindingContext to ShoppingListItemSearchModel and hands the work to it. The scanner is shown
 * through the model's IsScannerVisible flag and started or stopped on the main thread. A scan
 * result, closing the scanner and leaving the page each hide and stop it.
 */
using System;
using FFImageLoading.Forms;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ShoppingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingListItemSearchPage : ContentPage
    {
        private string listId;

        public ShoppingListItemSearchPage(string listId)
        {
            this.listId = listId;
            // The constructor never sets BindingContext, so the casts below depend on the XAML
            // setting it during InitializeComponent.
            InitializeComponent();
            ((ShoppingListItemSearchModel)BindingContext).ListId = listId;
            ((ShoppingListItemSearchModel)BindingContext).LoadHierarchies();
        }

        private async void ScanItemBarcode(object sender, EventArgs e)
        {
            // The camera permission is only checked, never requested, so when it is not granted
            // the tap does nothing.
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
            {
                ((ShoppingListItemSearchModel)BindingContext).IsScannerVisible = true;
                StartScanning();
            }
        }

        private void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Searches when the text got shorter or the query is longer than two characters:
            // typing "ab" does nothing, "abc" searches, and deleting back to "ab" searches again.
            // If OldTextValue is null the lifted comparison is false and only the length rule
            // applies.
            if (e.NewTextValue.Length < e.OldTextValue?.Length || ((ShoppingListItemSearchModel)BindingContext).SearchQuery.Length > 2)
            {
                ((ShoppingListItemSearchModel)BindingContext).Search();
            }
        }

        private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            ((ShoppingListItemSearchModel)BindingContext).Search();
        }

        private void LSScannerView_OnScanResult(object sender, LSScanner.LSScannerResultHandler e)
        {
            ((ShoppingListItemSearchModel)BindingContext).IsScannerVisible = false;
            StopScanning();
            // A null or empty barcode only closes the scanner.
            if (!string.IsNullOrEmpty(e.Barcode))
            {
                ((ShoppingListItemSearchModel)BindingContext).AddItemToList(e.Barcode);
            }
        }

        protected override void OnDisappearing()
        {
            ((ShoppingListItemSearchModel)BindingContext).IsScannerVisible = false;
            StopScanning();
            base.OnDisappearing();
        }

        private async void AddToShoppingList(object sender, EventArgs e)
        {
            // One handler serves images bound to a HierarchyPoint or a OneListItem; any other
            // binding context makes the cast in the else branch throw.
            if (((CachedImage)sender).BindingContext is HierarchyPoint)
            {
                var point = (HierarchyPoint)((CachedImage)sender).BindingContext;
                await ((ShoppingListItemSearchModel)BindingContext).AddItemToList(point);
            }
            else
            {
                var item = (OneListItem)((CachedImage)sender).BindingContext;
                ((ShoppingListItemSearchModel)BindingContext).AddOneListItem(item);
            }
        }

        private void StopScanning()
        {
            // The scanner view is touched only through the main thread, so these helpers can be
            // called from any thread.
            MainThread.BeginInvokeOnMainThread(() => LSScannerView.StopScanning());
        }

        private void StartScanning()
        {
            MainThread.BeginInvokeOnMainThread(() => LSScannerView.StartScanning());
        }

        private void RemoveFromShoppingList(object sender, EventArgs e)
        {
            var item = (OneListItem)((CachedImage)sender).BindingContext;
            ((ShoppingListItemSearchModel)BindingContext).DeleteItem(item);
        }

        private void ExitScanner(object sender, EventArgs e)
        {
            ((ShoppingListItemSearchModel)BindingContext).IsScannerVisible = false;
            StopScanning();
        }

        private async void CreateAndAddItemToShoppingList(object sender, EventArgs e)
        {
            string query = ((ShoppingListItemSearchModel)BindingContext).SearchQuery;
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            // The Id is the upper-cased query and the Description keeps the typed text, so "milk"
            // gives Id "MILK" and Description "milk".
            var item = new LoyItem { Id = query.ToUpper(), Description = query };
            await ((ShoppingListItemSearchModel)BindingContext).AddItemToList(item, true);
            ((ShoppingListItemSearchModel)BindingContext).SearchResults.Clear();
            ((ShoppingListItemSearchModel)BindingContext).SearchQuery = string.Empty;
        }
    }
}
