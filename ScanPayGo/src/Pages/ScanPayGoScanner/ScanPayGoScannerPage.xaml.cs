/*
 * Runs a scan-and-go shopping screen made of a camera scanner, a basket list and an optional
 * shopping-list panel, and keeps its state in the ScanPayGoScannerModel used as BindingContext. A
 * scanned barcode is looked up through the model. The item is then either added straight to the
 * basket or shown in an overlay added as the last child of ScannerGrid: a weight entry view for
 * scale items, an item detail view otherwise. Detail overlays opened from a basket line or a
 * shopping-list item go into BasketGrid instead. Each overlay's handlers find it again as the last
 * child of its grid, unsubscribe and remove it. The allowScanning flag decides whether scan
 * results are processed, and the StartScanning preference decides whether the camera reopens when
 * the page appears again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Pages.ItemDetail;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ScanPayGoScanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPayGoScannerPage : ContentPage
    {
        /// <summary>
        /// Scan results are dropped while this is false. It is cleared when a scan opens an item
        /// detail overlay and set again only by StartScanning, so stopping the camera alone does
        /// not clear it.
        /// </summary>
        private bool allowScanning = true;
        
        public ScanPayGoScannerPage()
        {
            InitializeComponent();
            // The cast inside needs BindingContext to already be a ScanPayGoScannerModel, so this
            // call must stay after InitializeComponent.
            ShowShoppingListButton();
            // The basket rows and the shopping-list item rows use templates built in code rather
            // than in XAML.
            BasketCollectionView.ItemTemplate = CreateCartItemTemplate();
            ShoppingListTemplateSelector.OneListItemTemplate = CreateScannedItemTemplate();
        }

        /// <summary>
        /// When the model enables the shopping-list view, the panel starts collapsed and the toggle
        /// button gets a 24 top margin, the same state ExpandShoppingList uses for collapsed.
        /// Otherwise both the button and the panel are hidden.
        /// </summary>
        private void ShowShoppingListButton()
        {
            if (((ScanPayGoScannerModel)BindingContext).ShoppingListViewIsVisible)
            {
                ShowShoppingList.IsVisible = false;
                ShowShoppingListBtn.Margin = new Thickness(0, 24, 0, 0);
            }
            else
            {
                ShowShoppingListBtn.IsVisible = false;
                ShowShoppingList.IsVisible = false;
            }
        }

        /// <summary>
        /// Each time the page appears, the basket list scrolls back to its first row. Index 0 is
        /// the first row and group -1 means the list is not grouped. The camera reopens only if the
        /// StartScanning preference was left true, for example when the shopper navigated away with
        /// the scanner open. Counts and lists are then refreshed.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            BasketCollectionView.ScrollTo(0, -1, ScrollToPosition.Start, true);
            CustomNavigationBar.IsVisible = true;
            
            if (PreferenceUtils.GetBool(PreferenceUtils.StartScanning))
            {
                ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = true;
                StartScanning();
            }
            else
            {
                ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
            }
            
            ((ScanPayGoScannerModel)BindingContext).UpdateCount();
            ((ScanPayGoScannerModel)BindingContext).UpdateBasketCounter();
            ((ScanPayGoScannerModel)BindingContext).UpdateShoppingLists();
            ((ScanPayGoScannerModel)BindingContext).IsRefreshing = true;
        }
        
        /// <summary>
        /// Clearing the preference keeps the camera closed the next time OnAppearing runs.
        /// </summary>
        private void CloseCamera(object sender, EventArgs e)
        {
            PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
            ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
            StopScanning();
        }

        /// <summary>
        /// Handles each decoded barcode. Nothing happens while allowScanning is false. An empty
        /// barcode just restarts scanning. An unknown barcode shows an error and restarts scanning
        /// only after a 3000 ms pause, so the error stays in view first.
        /// </summary>
        private async void ZXingScannerView_OnOnScanResult(object sender, LSScanner.LSScannerResultHandler e)
        {
            if (!allowScanning)
            {
                return;
            }
                
            if (!string.IsNullOrEmpty(e.Barcode))
            {
                var item = await ((ScanPayGoScannerModel) BindingContext).LoadItemByBarcode(e.Barcode);
                if (item == null)
                {
                    ((ScanPayGoScannerModel) BindingContext).HandleUiException(null, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("ScanPage_ItemNotFound"));
                    await Task.Delay(3000);
                    StartScanning();
                }
                else if (item.ScaleItem)
                {
                     // Scale items need a weight before they can be added, so the camera stops and
                     // a WeightItemView spanning 3 grid rows is put over the scanner. The view
                     // changes are dispatched to the main thread because this method continues
                     // after an await.
                     Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        StopScanning();
                        var weightItemView = new WeightItemView(item);
                        weightItemView.OnOkPressed += WeightViewOnOnOkPressed;
                        weightItemView.OnCancelPressed += WeightViewOnOnCancelPressed;
                        weightItemView.SetValue(Grid.RowSpanProperty, 3);
                        ScannerGrid.Children.Add(weightItemView);
                    });
                }
                else
                {
                    // Any other found item goes to the page's AddItemToBasket, which either adds
                    // it directly or opens the detail overlay.
                    AddItemToBasket(item);
                }
            }
            else
            {
                StartScanning();
            }
        }

        /// <summary>
        /// The flag is set at once, and the camera start is queued on the main thread. This lets
        /// the method be called from the scan callback, which may resume off the main thread after
        /// its awaits.
        /// </summary>
        private void StartScanning()
        {
            allowScanning = true;
            
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ZXingScannerView.StartScanning();
            });
        }

        /// <summary>
        /// allowScanning is left unchanged here. Callers that want late results ignored must clear
        /// it themselves.
        /// </summary>
        private void StopScanning()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ZXingScannerView.StopScanning();
            });
        }

        /// <summary>
        /// OK on the weight overlay adds e.Item with e.Weight as its quantity and the price flag
        /// set to true, then hides the scanner.
        /// </summary>
        private void WeightViewOnOnOkPressed(object sender, WeightEventArgs e)
        {
            ((ScanPayGoScannerModel)BindingContext).AddItemToBasket(e.Item, true, e.Weight);
            ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
            // The weighed line is added even if the overlay is no longer the last child. Removal
            // only happens when it is; the camera stays stopped with the scanner hidden, as after a
            // confirmed add.
            if(ScannerGrid.Children.Last() is WeightItemView weightItemViewLast)
            {
                weightItemViewLast.OnOkPressed -= WeightViewOnOnOkPressed;
                weightItemViewLast.OnCancelPressed -= WeightViewOnOnCancelPressed;
                ScannerGrid.Children.Remove(weightItemViewLast);
                StopScanning();
            }
        }

        /// <summary>
        /// Cancel adds nothing. It removes the weight overlay and restarts the camera so the
        /// shopper can scan again. If the overlay is not the last child, nothing changes and the
        /// camera stays stopped.
        /// </summary>
        private void WeightViewOnOnCancelPressed(object sender, EventArgs e)
        {
            if (ScannerGrid.Children.Last() is WeightItemView weightItemViewLast)
            {
                weightItemViewLast.OnOkPressed -= WeightViewOnOnOkPressed;
                weightItemViewLast.OnCancelPressed -= WeightViewOnOnCancelPressed;
                ScannerGrid.Children.Remove(weightItemViewLast);
                StartScanning();
            }
        }

        /// <summary>
        /// The branches split on whether item.Price is empty. A priced item added directly is
        /// passed with true and item.GrossWeight as its quantity. An unpriced one is passed with
        /// false and qty, which defaults to 1. The detail-overlay path is the same in both
        /// branches. The camera is stopped in every case. The single caller in this page passes
        /// only the item, so direct adding depends on ScanDirectlyToBasket. Example:
        /// ScanDirectlyToBasket is false and Price is "2.99", so the overlay opens, allowScanning
        /// becomes false and the camera stops.
        /// </summary>
        private void AddItemToBasket(
            LoyItem item,
            bool scanToBasket = false,
            decimal qty = 1)
        {
            if (!string.IsNullOrEmpty(item.Price))
            {
                if (scanToBasket || ((ScanPayGoScannerModel)BindingContext).ScanDirectlyToBasket)
                {
                    ((ScanPayGoScannerModel)BindingContext).AddItemToBasket(item, true, item.GrossWeight);
                    ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
                }
                else
                {
                    this.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        var itemDetailItemView = new ScanPayGoScannerItemDetailView(item);
                        
                        itemDetailItemView.OnAddItemToBasketPressed += ItemDetailOnOnAddItemToBasketPressed;
                        itemDetailItemView.OnCancelItemPressed += ItemDetailOnOnCancelItemPressed;
                        itemDetailItemView.SetValue(Grid.RowSpanProperty, 3);
                        ScannerGrid.Children.Add(itemDetailItemView);
                    });

                    // This is cleared outside the dispatched block, so it takes effect before the
                    // overlay is actually added and results that arrive meanwhile are dropped.
                    allowScanning = false;
                }
                StopScanning();
            }
            else
            {
                if (scanToBasket || ((ScanPayGoScannerModel) BindingContext).ScanDirectlyToBasket)
                {
                    ((ScanPayGoScannerModel)BindingContext).AddItemToBasket(item, false, qty);
                    ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
                }
                else
                {
                    this.Dispatcher.BeginInvokeOnMainThread(() =>
                    {
                        var itemDetailItemView = new ScanPayGoScannerItemDetailView(item);
                        itemDetailItemView.OnAddItemToBasketPressed += ItemDetailOnOnAddItemToBasketPressed;
                        itemDetailItemView.OnCancelItemPressed += ItemDetailOnOnCancelItemPressed;
                        itemDetailItemView.SetValue(Grid.RowSpanProperty, 3);
                        ScannerGrid.Children.Add(itemDetailItemView);
                    });
                    
                    allowScanning = false;
                }

                StopScanning();
            }
        }

        /// <summary>
        /// Adds the model's current Item, not an item taken from the sender view. The qty comes
        /// from the overlay, and the price flag comes from whether that item has a Price. The
        /// camera is not restarted and allowScanning stays false until a later StartScanning.
        /// </summary>
        private void ItemDetailOnOnAddItemToBasketPressed(object sender, decimal qty)
        {
            if (!string.IsNullOrEmpty(((ScanPayGoScannerModel)BindingContext).Item.Price))
            {
                ((ScanPayGoScannerModel)BindingContext).AddItemToBasket(
                    ((ScanPayGoScannerModel)BindingContext).Item, true,
                    qty);
            }
            else
            {
                ((ScanPayGoScannerModel)BindingContext).AddItemToBasket(
                    ((ScanPayGoScannerModel)BindingContext).Item, false,
                    qty);
            }

            // The overlay is removed and the scanner hidden only when the overlay is still the
            // last child of ScannerGrid.
            if (ScannerGrid.Children.Last() is ScanPayGoScannerItemDetailView scannerItemLast)
            {
                scannerItemLast.OnAddItemToBasketPressed -= ItemDetailOnOnAddItemToBasketPressed;
                scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                
                ScannerGrid.Children.Remove(scannerItemLast);
                ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
            }
        }

        /// <summary>
        /// Shared cancel handler for scan, basket-line and shopping-list overlays. IsScannerVisible
        /// decides which grid holds the overlay. A visible scanner means a scan overlay in
        /// ScannerGrid, and scanning resumes after it is removed. Otherwise the overlay is looked
        /// for in BasketGrid and the camera stays stopped.
        /// </summary>
        private void ItemDetailOnOnCancelItemPressed(object sender, EventArgs e)
        {
            CustomNavigationBar.IsVisible = true;
            ((ScanPayGoScannerModel) BindingContext).IsItemDetailShowing = false;
            
            if (((ScanPayGoScannerModel) BindingContext).IsScannerVisible)
            {
                if (ScannerGrid.Children.Last() is ScanPayGoScannerItemDetailView scannerItemLast)
                {
                    scannerItemLast.OnAddItemToBasketPressed -= ItemDetailOnOnAddItemToBasketPressed;
                    scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;

                    ScannerGrid.Children.Remove(scannerItemLast);
                    StartScanning(); 
                }
            }
            else
            {
                if (BasketGrid.Children.Last() is ScanPayGoScannerItemDetailView scannerItemLast)
                {
                    // Only the cancel handler is unsubscribed on this path.
                    scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                    BasketGrid.Children.Remove(scannerItemLast);
                    StopScanning();
                }	
            }
        }

        /// <summary>
        /// Opens the item hierarchy page, passing the store Id as an argument only when the store
        /// has one. The camera is stopped after the page has been pushed.
        /// </summary>
        private async void SearchForItem(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(AppData.ScanPayGoStore.Id))
            {
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemHierarchy));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemHierarchy, new object[] { AppData.ScanPayGoStore.Id }));
            }

            StopScanning();
        }

        private void OpenFruits(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checkout requires a logged-on user unless the setup allows anonymous users. After the
        /// login prompt this method returns whatever is chosen, so the shopper must tap checkout
        /// again. An empty basket shows a popup. Otherwise the basket is calculated and the
        /// resulting order is passed to the payment page.
        /// </summary>
        private async void CheckoutTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (!AppData.ScanPayGoAppSetup.AllowAnonymousUser && AppData.UserLoggedOn == null)
            {
                if (await DisplayAlert(AppResources.ResourceManager.GetString("BasketPage_NotLoggedInMessage"), "", AppResources.ResourceManager.GetString("BasketPage_NotLoggedInLoggin"), AppResources.ResourceManager.GetString("App_Cancel")))
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.LoginPage));
                }
                return;
            }

            if (AppData.Basket.Items.Count == 0)
            {
                await PopupNavigation.Instance.PushAsync(new PopUpView(AppResources.ResourceManager.GetString("BasketPage_NoItemsInBasket"), AppResources.ResourceManager.GetString("App_Ok"), null));
            }
            else
            {
                var order = await ((ScanPayGoScannerModel) BindingContext).CalculateBasket();
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.PaymentPage, new object[] { order }));
            }
        }

        /// <summary>
        /// Setting the preference makes OnAppearing reopen the camera if the shopper leaves and
        /// returns with the scanner still open.
        /// </summary>
        private void ScanTapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            PreferenceUtils.SetBool(PreferenceUtils.StartScanning, true);
            ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = true;
            StartScanning();
        }

        /// <summary>
        /// Returns true on every path, so the hardware back button never pops this page by itself.
        /// Each press closes one layer: first the scanner, then a detail overlay in BasketGrid
        /// (those overlays hide the navigation bar when they open), and last it offers to leave
        /// through DeleteBasket.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (((ScanPayGoScannerModel)BindingContext).IsScannerVisible)
            {
                PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
                ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
                StopScanning();
                return true;
            }
            if (CustomNavigationBar.IsVisible == false)
            {
                CustomNavigationBar.IsVisible = true;
                ((ScanPayGoScannerModel)BindingContext).IsItemDetailShowing = false;
                if (BasketGrid.Children.Last() is ScanPayGoScannerItemDetailView scannerItemLast)
                {
                    scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                    BasketGrid.Children.Remove(scannerItemLast);
                    StopScanning();
                }
                return true;
            }
            DeleteBasket();
            return true;
        }

        /// <summary>
        /// Leaving discards the basket, also the one kept on the device, and replaces the whole
        /// navigation stack with the home page. A prompt appears only when the basket has items,
        /// and a null basket counts as empty.
        /// </summary>
        private async void DeleteBasket()
        {
            // Cleared first, so the camera does not reopen if a scanner page appears later.
            PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
            bool answer = true;
            // A null Basket or Items makes the lifted comparison null > 0 false. In that case
            // answer stays true and the basket is discarded without a prompt.
            if (AppData.Basket?.Items?.Count > 0)
                answer = await DisplayAlert(AppResources.ResourceManager.GetString("ScanPayGoScannerPage_AreYouSureYouWantToGoBackHeader"),
                AppResources.ResourceManager.GetString("ScanPayGoScannerPage_AreYouSureYouWantToGoBack"),
                AppResources.ResourceManager.GetString("App_Yes"),
                AppResources.ResourceManager.GetString("App_No"));
                
            if (answer)
            {
                // The stored basket is deleted before AppData.Basket is set to null and the
                // navigation root is replaced.
                await new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().DeleteBasket();
                if (MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.AppSetup.OpenGateEnabled)
                {
                    AppData.Basket = null;
                    Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
                }
                else
                {
                    AppData.Basket = null;
                    Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
                }
            }
        }

        /// <summary>
        /// Shopping lists (OneList) mirror the selection in IsChecked. Previous lists are unchecked
        /// before current ones are checked, so a list that is in both stays checked.
        /// </summary>
        private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.PreviousSelection.Count > 0)
            {
                if (e.PreviousSelection[0] is MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList)
                {
                    foreach (var item in e.PreviousSelection)
                    {
                        ((MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList) item).IsChecked = false;
                    } 
                }
            }

            if (e.CurrentSelection.Count > 0)
            {
                // Only the first selected element is type-checked, and it decides how the whole
                // selection is treated.
                if (e.CurrentSelection[0] is MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList)
                {
                    foreach (var item in e.CurrentSelection)
                    {
                        ((MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList) item).IsChecked = true;
                    } 
                }
                else
                {
                    if (e.CurrentSelection[0] is MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneListItem wishListItem)
                    {                    
                        // A tapped shopping-list item opens a detail overlay spanning 6 rows of
                        // BasketGrid with the wish-list add handler. The navigation bar is hidden
                        // while the overlay is open, which OnBackButtonPressed relies on.
                        var item = await ((ScanPayGoScannerModel) BindingContext).LoadItemByItemId(wishListItem.ItemId);
                        ((ScanPayGoScannerModel) BindingContext).IsItemDetailShowing = true;
                        CustomNavigationBar.IsVisible = false;
                        Dispatcher.BeginInvokeOnMainThread(() =>
                        {
                            var itemDetailItemView = new ScanPayGoScannerItemDetailView(item, wishListItem);
                            itemDetailItemView.OnCancelItemPressed += ItemDetailOnOnCancelItemPressed;
                            itemDetailItemView.OnAddItemToBasketPressed += ItemDetailWishListOnOnAddItemToBasketPressed;
                            itemDetailItemView.SetValue(Grid.RowSpanProperty, 6);
                            BasketGrid.Children.Add(itemDetailItemView);
                        });
                        
                        // Resetting the selection lets the same item be tapped again. This raises
                        // the event once more with an empty current selection, and that pass only
                        // refreshes quantities.
                        ShoppingListCollectionView.SelectedItem = null;
                    }
                }
            }
            ((ScanPayGoScannerModel) BindingContext).UpdateShoppingListQty();
        }
        
        /// <summary>
        /// Add handler for shopping-list item overlays. It adds the item with the chosen quantity,
        /// closes the overlay and then refreshes counts, basket counter and lists.
        /// </summary>
        private void ItemDetailWishListOnOnAddItemToBasketPressed(object sender, decimal qty)
        {
            ((ScanPayGoScannerModel) BindingContext).AddItemToBasket(((ScanPayGoScannerModel) BindingContext).Item, false, qty);
            // The lookup uses as, so if the last child is not a detail view, nothing is removed
            // but the flags, navigation bar and refreshes below still run.
            var scannerItemLast = BasketGrid.Children.Last() as ScanPayGoScannerItemDetailView;
            
            ((ScanPayGoScannerModel) BindingContext).IsItemDetailShowing = false;
            CustomNavigationBar.IsVisible = true;
            
            if (scannerItemLast != null)
            {
                scannerItemLast.OnAddItemToBasketPressed -= ItemDetailWishListOnOnAddItemToBasketPressed;
                scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                                
                BasketGrid.Children.Remove(scannerItemLast);
                ((ScanPayGoScannerModel) BindingContext).IsScannerVisible = false;
            }
            
            ((ScanPayGoScannerModel) BindingContext).UpdateCount();
            ((ScanPayGoScannerModel) BindingContext).UpdateBasketCounter();
            ((ScanPayGoScannerModel) BindingContext).UpdateShoppingLists();
            ((ScanPayGoScannerModel) BindingContext).IsRefreshing = true;
        }

        /// <summary>
        /// The swiped row's OneListItem comes from the swipe item's CommandParameter and is passed
        /// to the model for deletion.
        /// </summary>
        private void SwipeItemView_Delete(object sender, EventArgs e)
        {
            var swipeItemView = (sender as SwipeItemView);
            MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneListItem item = swipeItemView.CommandParameter as MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneListItem;
            ((ScanPayGoScannerModel)BindingContext).DeleteBasketItem(item);
        }

        /// <summary>
        /// A tapped basket line opens its detail overlay in BasketGrid. The selection is cleared
        /// whatever was tapped. The extra selection event this raises has an empty selection and
        /// returns at the first check.
        /// </summary>
        private async void BasketCollectionView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count == 0)
                return;

            if (e.CurrentSelection[0] is MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneListItem basketItem)
            {
                var item = await ((ScanPayGoScannerModel) BindingContext).LoadItemByItemId(basketItem.ItemId);
                ((ScanPayGoScannerModel) BindingContext).IsItemDetailShowing = true;
                CustomNavigationBar.IsVisible = false;
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    var itemDetailItemView = new ScanPayGoScannerItemDetailView(item, basketItem);
                    itemDetailItemView.OnCancelItemPressed += ItemDetailOnOnCancelItemPressed;
                    itemDetailItemView.OnAddItemToBasketPressed += ItemDetailPressingBasketLine_OnAddItemToBasketPressed;
                    itemDetailItemView.SetValue(Grid.RowSpanProperty, 6);
                    BasketGrid.Children.Add(itemDetailItemView);
                });
            }
            BasketCollectionView.SelectedItem = null;
        }

        /// <summary>
        /// Confirm handler for overlays opened from a basket line. Unlike the shopping-list
        /// handler, it makes no AddItemToBasket call itself. It only closes the overlay, restores
        /// the navigation bar and refreshes counts and lists.
        /// </summary>
        private void ItemDetailPressingBasketLine_OnAddItemToBasketPressed(object sender, decimal qty)
        {
            var scannerItemLast = BasketGrid.Children.Last() as ScanPayGoScannerItemDetailView;

            ((ScanPayGoScannerModel) BindingContext).IsItemDetailShowing = false;
            CustomNavigationBar.IsVisible = true;
            
            if (scannerItemLast != null)
            {
                scannerItemLast.OnAddItemToBasketPressed -= ItemDetailPressingBasketLine_OnAddItemToBasketPressed;
                scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                
                BasketGrid.Children.Remove(scannerItemLast);
                ((ScanPayGoScannerModel) BindingContext).IsScannerVisible = false;
            }
            
            ((ScanPayGoScannerModel) BindingContext).UpdateCount();
            ((ScanPayGoScannerModel) BindingContext).UpdateBasketCounter();
            ((ScanPayGoScannerModel) BindingContext).UpdateShoppingLists();
            ((ScanPayGoScannerModel) BindingContext).IsRefreshing = true;
        }

        /// <summary>
        /// Closes layers in the same order as the back button: scanner first, then an open detail
        /// overlay, and only then the offer to discard the basket. The middle step tests
        /// IsItemDetailShowing instead of the navigation bar's visibility.
        /// </summary>
        private void DeleteFromBasket(object sender, EventArgs e)
        {
            if (((ScanPayGoScannerModel)BindingContext).IsScannerVisible)
            {
                PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
                ((ScanPayGoScannerModel)BindingContext).IsScannerVisible = false;
                StopScanning();
                return;
            }
            if (((ScanPayGoScannerModel)BindingContext).IsItemDetailShowing)
            {
                ((ScanPayGoScannerModel)BindingContext).IsItemDetailShowing = false;
                if (BasketGrid.Children.Last() is ScanPayGoScannerItemDetailView scannerItemLast)
                {
                    scannerItemLast.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                    BasketGrid.Children.Remove(scannerItemLast);
                    StopScanning();
                }
                return;
            }
           DeleteBasket();
        }

        /// <summary>
        /// Toggles the shopping-list panel. The button's top margin is 138 when the panel is
        /// expanded and 24 when collapsed, and the arrow icon is swapped between two embedded SVG
        /// resources.
        /// </summary>
        private void ExpandShoppingList(object sender, EventArgs e)
        {
            if (ShowShoppingList.IsVisible)
            {
                ShowShoppingList.IsVisible = false;
                ShowShoppingListBtn.Margin = new Thickness(0, 24, 0, 0);
                ExpandArrow.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("ScanPayGo.Resources.expand-more.svg");
            }
            else
            {
                ShowShoppingList.IsVisible = true;
                ShowShoppingListBtn.Margin = new Thickness(0, 138, 0, 0);
                ExpandArrow.Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("ScanPayGo.Resources.expand-less.svg");
            }
        }
    }
}
