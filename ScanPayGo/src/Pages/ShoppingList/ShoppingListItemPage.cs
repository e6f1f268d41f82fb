/*
 * Shows the lines of one shopping list and lets the user change them, with all data work delegated
 * to the ShoppingListItemModel that serves as BindingContext. The items are loaded when the page
 * is built and again each time it appears. Scanning sets the model's IsScannerActive flag and
 * starts the scanner view; a scan result, back press, exit tap or leaving the page clears the flag
 * and stops it. Quantity taps change the in-memory line, then ask the model to save it. A tapped
 * item opens a detail overlay on ContentGrid, and that overlay is removed again when it is
 * accepted or cancelled.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using ScanPayGo.Routing;
using Xamarin.Essentials;
using ScanPayGo.Pages.ScanPayGoScanner;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using System.Linq;
using ScanPayGo.Views;

namespace ScanPayGo.Pages.ShoppingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingListItemPage : ContentPage
    {
        /// <summary>
        /// The list this page was opened with; it is reloaded on every appearance and replaced by
        /// the model's copy on rename.
        /// </summary>
        private OneList list;
        public ShoppingListItemPage(OneList list)
        {
            Title = list.Description;

            // Every handler casts BindingContext to ShoppingListItemModel, so after this call it
            // must hold an instance of that type or those casts fail.
            InitializeComponent();

            this.list = list;
            ((ShoppingListItemModel)BindingContext).LoadListOfItems(list);
        }

        private async void AddPersonToList(object sender, EventArgs e)
        {
            // Passes the model's current OneList rather than the field, wrapped in an array as the
            // page parameter.
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.AddingPersonToShoppingListPage, new OneList[] { ((ShoppingListItemModel)BindingContext).OneList }));
        }

        private async void ScanItemToList(object sender, EventArgs e)
        {
            // When permission is not already granted nothing happens; this handler never requests
            // it.
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
            {
                ((ShoppingListItemModel)BindingContext).IsScannerActive = true;
                StartScanning();
            }
        }

        /// <summary>
        /// The flag is cleared and the scanner stopped before the barcode is used, so each scan is
        /// one-shot; an empty barcode just closes the scanner.
        /// </summary>
        private void LSScannerView_OnScanResult(object sender, LSScanner.LSScannerResultHandler e)
        {
            ((ShoppingListItemModel)BindingContext).IsScannerActive = false;
            StopScanning();
            if (!string.IsNullOrEmpty(e.Barcode))
            {
                ((ShoppingListItemModel)BindingContext).AddItemToList(e.Barcode);
            }
        }

        private void StopScanning()
        {
            // Runs on the main thread so the scanner view is touched on the UI thread, whatever
            // thread the caller is on.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LSScannerView.StopScanning();
            });
        }
        private void StartScanning()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LSScannerView.StartScanning();
            });
        }

        /// <summary>
        /// Reloading here rebuilds the items when the user returns from pages pushed from this one.
        /// </summary>
        protected override void OnAppearing()
        {
            ((ShoppingListItemModel)BindingContext).LoadListOfItems(list);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            StopScanning();
            ((ShoppingListItemModel)BindingContext).IsScannerActive = false;

            base.OnDisappearing();
        }

        /// <summary>
        /// While the scanner is open, back only closes it and returns true to consume the press;
        /// otherwise the default back handling runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (((ShoppingListItemModel)BindingContext).IsScannerActive)
            {
                StopScanning();
                ((ShoppingListItemModel)BindingContext).IsScannerActive = false;

                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void DeleteItem(object sender, EventArgs e)
        {
            // The swiped row's BindingContext is the OneListItem it shows.
            var swipeItem = sender as SwipeItemView;
            ((ShoppingListItemModel)BindingContext).DeleteItem(swipeItem.BindingContext as OneListItem);
        }

        private async void AddItemToList(object sender, EventArgs e)
        {
            // Uses the Id of the field list, not the model's OneList.
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ShoppingListItemSearchPage, new string[] { list.Id }));
        }

        private void ExitScanner(object sender, EventArgs e)
        {
            StopScanning();
            ((ShoppingListItemModel)BindingContext).IsScannerActive = false;
        }

        private void TappingImageQty(object sender, EventArgs e)
        {
            // The tap parameter is passed straight to StartQuantityTimer, while the quantity
            // buttons below pass an ItemId.
            var args = (TappedEventArgs)e;
            var itemId = args.Parameter.ToString();

            ((ShoppingListItemModel)BindingContext).StartQuantityTimer(itemId);
        }

        private async void ItemDetailTextClicked(object sender, EventArgs e)
        {
            var args = (TappedEventArgs)e;
            var itemId = args.Parameter.ToString();

            // Finds the line by its own Id, then loads item data by the line's ItemId; if either
            // lookup finds nothing, no overlay opens.
            var item = ((ShoppingListItemModel)BindingContext).OneList.Items.FirstOrDefault(x => x.Id == itemId);
            if (item != null)
            {
                var itemData = await ((ShoppingListItemModel)BindingContext).LoadItemById(item.ItemId);
                if (itemData != null)
                {
                    var control = new ScanPayGoScannerItemDetailView(itemData, item);
                    control.OnAddItemToBasketPressed += ItemDetailOnOnAcceptPressed;
                    control.OnCancelItemPressed += ItemDetailOnOnCancelPressed;

                    // Spanning three rows and being added last puts the overlay over the page
                    // content.
                    control.SetValue(Grid.RowSpanProperty, 3);
                    ContentGrid.Children.Add(control);
                }
            }
        }

        private void ItemDetailOnOnAcceptPressed(object sender, decimal e)
        {
            // Takes the overlay to be the last grid child; if it is not, the cast yields null and
            // nothing is removed. The decimal argument is not used.
            var control = ContentGrid.Children.Last() as ScanPayGoScannerItemDetailView;
            if (control != null)
            {
                // Unsubscribing stops the removed view from calling back into the page.
                control.OnAddItemToBasketPressed -= ItemDetailOnOnAcceptPressed;
                control.OnCancelItemPressed -= ItemDetailOnOnCancelPressed;

                ContentGrid.Children.Remove(control);
            }
        }

        private void ItemDetailOnOnCancelPressed(object sender, EventArgs e)
        {
            var control = ContentGrid.Children.Last() as ScanPayGoScannerItemDetailView;
            if (control != null)
            {
                control.OnAddItemToBasketPressed -= ItemDetailOnOnAcceptPressed;
                control.OnCancelItemPressed -= ItemDetailOnOnCancelPressed;

                ContentGrid.Children.Remove(control);
            }
        }

        private void TapRemoveQtyFromItem(object sender, EventArgs e)
        {
            var args = (TappedEventArgs)e;
            var itemId = args.Parameter.ToString();

            // Quantity never drops below 1: 3 becomes 2, but at 1 the tap returns with no change.
            // Only the first line with this ItemId is changed, and First throws when none matches.
            if (((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId).Quantity - 1 == 0)
                return;

            ((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId).Quantity =
                ((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId).Quantity - 1;

            ((ShoppingListItemModel)BindingContext).StartQuantityTimer(itemId);
            ((ShoppingListItemModel)BindingContext).ShowSavingList = true;

            ((ShoppingListItemModel)BindingContext).UpdateOneListItem(((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId), false);
        }

        /// <summary>
        /// There is no upper limit; 2 becomes 3 on each tap, and the same first-match lookup
        /// applies.
        /// </summary>
        private void TapToAddQtyOnItem(object sender, EventArgs e)
        {
            var args = (TappedEventArgs)e;
            var itemId = args.Parameter.ToString();

            ((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId).Quantity =
                ((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId).Quantity + 1;

            ((ShoppingListItemModel)BindingContext).StartQuantityTimer(itemId);
            ((ShoppingListItemModel)BindingContext).ShowSavingList = true;

            ((ShoppingListItemModel)BindingContext).UpdateOneListItem(((ShoppingListItemModel)BindingContext).OneList.Items.First(x => x.ItemId == itemId), true);
        }

        private async void ChangeNameOnList(object sender, EventArgs e)
        {
            // Cancel or an empty entry gives null or empty, and the list is left unchanged.
            string result = await DisplayPromptAsync(Strings.AppResources.LoadShoppingList_RenameShoppingList, "", Strings.AppResources.App_Ok, Strings.AppResources.App_Cancel);
            if (!string.IsNullOrEmpty(result))
            {
                // The list as last loaded, with the lines added since the page opened, is saved
                // under the new name. The description is set before the save call, so it keeps the
                // new name even when the save fails; only the title waits for success.
                list = ((ShoppingListItemModel)BindingContext).OneList;
                list.Description = result;
                var success = await ((ShoppingListItemModel)BindingContext).ChangeNameOnShoppingList(list);

                // On failure the title keeps the old name.
                if (success)
                {
                    Title = result;
                }
            }
        }
    }
}
