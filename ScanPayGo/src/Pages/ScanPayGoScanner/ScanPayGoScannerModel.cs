/*
 * View model for the scan-and-pay scanner page: it looks up scanned items through ItemService,
 * adds them to the basket held in AppData, keeps a line count and a unit count, and writes the
 * basket to a local SQLite store after each change. It also drives a shopping-list panel in two
 * modes. In the first, the user picks shopping lists. In the second, it shows the merged items of
 * the chosen lists minus what is already in the basket. AddItemToBasket and DeleteBasketItem
 * update the counters, save locally and rebuild that outstanding list. CalculateBasket and the
 * refresh command send the basket to the server and take back its lines.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ListType = MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.ListType;
using Order = MelriVik.Omni.Domain.DataModel.Loyalty.Orders.Order;

namespace ScanPayGo.Pages.ScanPayGoScanner
{
    public class ScanPayGoScannerModel : BaseModel
    {
        /// <summary>
        /// Backing field for Item and the value both load methods return; it is cleared to null
        /// before each lookup, so a failed lookup returns null.
        /// </summary>
        LoyItem item;
        ItemService itemService;
        OneListService oneListService;

        /// <summary>
        /// Holds OneList objects while the user is picking lists and OneListItem objects once lists
        /// are chosen; UpdateShoppingLists and UpdateShoppingListQty tell the two modes apart by
        /// element type.
        /// </summary>
        ObservableCollection<object> shoppingListItems;
        /// <summary>
        /// Null while in list-picking mode or when nothing was chosen; UpdateShoppingListItems does
        /// nothing while it is null or empty.
        /// </summary>
        List<OneList> selectedShoppingLists;
        decimal shoppingListItemQty;

        bool isScannerVisible;
        bool scanDirectlyToBasket;
        public ICommand RefreshCommand { get; }

        OneList basket;

        public OneList Basket
        {
            get
            {
                // Caches AppData.Basket on first read; if AppData.Basket is later replaced, this
                // property keeps the old object until the setter is called, which is why both
                // calculate methods reassign it in finally.
                basket ??= AppData.Basket;
                return basket;
            }
            set
            {
                basket = value;

                NotifyPropertyChanged(nameof(Basket));
            }
        }

        decimal basketItemCounter;

        public decimal BasketItemCounter
        {
            get { return basketItemCounter; }
            set
            {
                basketItemCounter = value;

                NotifyPropertyChanged(nameof(BasketItemCounter));
            }
        }

        public ObservableCollection<object> ShoppingListItems
        {
            get
            {
                return shoppingListItems;
            }
            set
            {
                shoppingListItems = value;

                NotifyPropertyChanged("ShoppingListItems");
            }
        }

        public decimal ShoppingListItemQty
        {
            get { return shoppingListItemQty; }
            set
            {
                shoppingListItemQty = value;

                NotifyPropertyChanged("ShoppingListItemQty");
            }
        }

        public bool IsScannerVisible
        {
            get
            {
                return isScannerVisible;
            }
            set
            {
                isScannerVisible = value;

                NotifyPropertyChanged(nameof(IsScannerVisible));
            }
        }
        bool isItemDetailShowing;

        public bool IsItemDetailShowing
        {
            get { return isItemDetailShowing; }
            set
            {
                isItemDetailShowing = value;

                NotifyPropertyChanged(nameof(IsItemDetailShowing));
            }
        }

        public LoyItem Item
        {
            get
            {
                return item;
            }

            // Unlike the other properties, this setter raises no change notification, so bindings
            // to Item are not refreshed when it changes.
            set
            {
                item = value;
            }
        }

        bool shoppingListViewIsVisible;

        public bool ShoppingListViewIsVisible
        {
            get { return shoppingListViewIsVisible; }
            set
            {
                this.shoppingListViewIsVisible = value;

                this.NotifyPropertyChanged(nameof(ShoppingListViewIsVisible));
            }
        }

        bool itemCountViewIsVisible;

        public bool ItemCountViewIsVisible
        {
            get { return itemCountViewIsVisible; }
            set
            {
                itemCountViewIsVisible = value;

                this.NotifyPropertyChanged(nameof(ItemCountViewIsVisible));
            }
        }

        bool shoppingListsVisible;

        public bool ShoppingListsVisible
        {
            get { return shoppingListsVisible; }
            set
            {
                shoppingListsVisible = value;

                this.NotifyPropertyChanged(nameof(ShoppingListsVisible));
            }
        }

        bool shoppingListItemsVisible;

        public bool ShoppingListItemsVisible
        {
            get { return shoppingListItemsVisible; }
            set
            {
                shoppingListItemsVisible = value;

                this.NotifyPropertyChanged(nameof(ShoppingListItemsVisible));
            }
        }

        public bool ScanDirectlyToBasket
        {
            get { return scanDirectlyToBasket; }
            set
            {
                scanDirectlyToBasket = value;

                // Every assignment, including the one in the constructor, writes the value back to
                // preferences so the choice survives restarts.
                PreferenceUtils.SetBool(PreferenceUtils.ScanDirectlyToBasket, value);

                NotifyPropertyChanged(nameof(ScanDirectlyToBasket));
            }
        }

        int count;

        public int Count
        {
            get { return count; }
            set
            {
                count = value;

                this.NotifyPropertyChanged(nameof(Count));
            }
        }

        public ICommand ShoppingListsSelectedCommand
        {
            get { return shoppingListsSelectedCommand; }
            set
            {
                shoppingListsSelectedCommand = value;

                NotifyPropertyChanged("ShoppingListsSelectedCommand");
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        public int ItemQty
        {
            get { return itemQty; }
            set
            {
                itemQty = value;
                this.NotifyPropertyChanged(nameof(ItemQty));
            }
        }

        public ICommand SelectShoppingListsCommand
        {
            get { return selectShoppingListsCommand; }
            set
            {
                selectShoppingListsCommand = value;

                this.NotifyPropertyChanged(nameof(SelectShoppingListsCommand));
            }
        }

        public ICommand DeleteBasketItemCommand
        {
            get { return deleteBasketItemCommand; }
            set
            {
                deleteBasketItemCommand = value;

                this.NotifyPropertyChanged(nameof(DeleteBasketItemCommand));
            }
        }

        public SelectionMode ShoppingListSelectionMode
        {
            get { return shoppingListSelectionMode; }
            set
            {
                shoppingListSelectionMode = value;

                NotifyPropertyChanged("ShoppingListSelectionMode");
            }
        }

        private bool isRefreshing;

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                NotifyPropertyChanged("IsRefreshing");
            }
        }

        bool isLoading;

        int itemQty;
        ICommand shoppingListsSelectedCommand;
        ICommand selectShoppingListsCommand;
        ICommand deleteBasketItemCommand;
        SelectionMode shoppingListSelectionMode;
        bool itemImmutable;

        public ScanPayGoScannerModel()
        {
            this.itemService = new ItemService(new LoyItemRepository());
            this.oneListService = new OneListService(new OneListRepository());
            // Commands are created before any list state is set up, so bindings that read them
            // during construction never see null.
            this.ShoppingListsSelectedCommand = new Command(this.ShoppingListsSelected);
            this.SelectShoppingListsCommand = new Command(this.SelectShoppingLists);
            this.DeleteBasketItemCommand = new Command<OneListItem>(this.DeleteBasketItem);

            // Goes through the property rather than the field, so the stored value is also raised
            // to bindings, and is written back to preferences unchanged.
            ScanDirectlyToBasket = PreferenceUtils.GetBool(PreferenceUtils.ScanDirectlyToBasket, false);            

            if (AppData.UserLoggedOn != null)
            {
                // Unchecks every shopping list so selection always starts empty;
                // UpdateShoppingListQty and ShoppingListsSelected both read IsChecked.
                AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Shopping).ForEach(x => x.IsChecked = false);

                // Enters list-picking mode; it reads AppData.UserLoggedOn.OneLists, so it can only
                // run in this logged-on branch.
                this.SelectShoppingLists();

                // The count covers lists of every type, not only shopping lists, so the panel can
                // show even when no shopping list exists.
                if (AppData.UserLoggedOn.OneLists.Count > 0)
                {
                    this.ShoppingListViewIsVisible = true;
                }
                else
                {
                    this.ShoppingListViewIsVisible = false;
                }
            }
            else
            {
                this.ShoppingListViewIsVisible = false;
            }

            // Pull-to-refresh is bound to CalculateBasketCommand, not to CalculateBasket, so
            // refreshing saves without the separate calculate call.
            RefreshCommand = new Command(CalculateBasketCommand);

            // Both counters are filled from the basket as it was loaded, before any scan.
            this.UpdateCount();

            this.UpdateBasketCounter();
        }

        public void AddItemToBasket(LoyItem item, bool immutable, decimal qty = 1)
        {
            // Keeps the last added item in Item, the same field the load methods fill.
            Item = item;

            Basket.AddItem(new OneListItem(item, qty, immutable, false), true);

            // Counters are updated before the local save, so the UI reflects the new line even if
            // saving fails.
            this.UpdateCount();
            this.UpdateBasketCounter();

            try
            {
                SaveBasket();
            }
            catch (Exception ex)
            {
                this.HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_HomeModelAddItemToBasketMessage"));
            }

            // Rebuilds the outstanding shopping-list items so the scanned item is deducted; it
            // does nothing while the panel is in list-picking mode.
            this.UpdateShoppingLists();

            // Raises the refresh indicator; in this class only CalculateBasketCommand's finally
            // sets it back to false.
            IsRefreshing = true;
        }

        /// <summary>
        /// Replaces the stored basket by deleting it and then writing the current Basket, each step
        /// with its own context. As an async void method it returns to the caller at the first
        /// await, and all of its exceptions are swallowed here.
        /// </summary>
        async void SaveBasket()
        {
            try
            {
                using (var context = new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext())
                {
                    await context.DeleteBasket();
                }

                using (var context = new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext())
                {
                    await context.SaveBasket(Basket);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// Counts units rather than lines. An immutable line adds 1 whatever its quantity; other
        /// lines add their quantity. For example, a line of quantity 2 plus an immutable line of
        /// quantity 1.5 gives 3.
        /// </summary>
        public void UpdateBasketCounter()
        {
            decimal itemTotals;
 
            itemTotals = 0;
 
 			foreach (OneListItem listItem in Basket.Items)
            {
                if (listItem.Immutable)
                {
                    itemTotals += 1;
                }
                else
                {
                    itemTotals += listItem.Quantity;
                }
            }
 
           BasketItemCounter = itemTotals;
        }

        /// <summary>
        /// Counts basket lines, not units; a single line of quantity 5 gives Count 1 but
        /// BasketItemCounter 5.
        /// </summary>
        public void UpdateCount()
        {
            this.Count = Basket.Items.Count;
        }

        /// <summary>
        /// Looks the barcode up for the current ScanPayGo store. Any error is swallowed and the
        /// method returns null, so callers must treat null as not found.
        /// </summary>
        public async Task<LoyItem> LoadItemByBarcode(string barcode)
        {
            this.IsLoading = true;

            this.Item = null;

            try
            {
                this.Item = await this.itemService.GetItemByBarcodeAsync(barcode, AppData.ScanPayGoStore.Id);
            }
            catch (Exception)
            {
                //nothing to do here
            }
            finally
            {
                this.IsLoading = false;
            }

            return item;
        }

        /// <summary>
        /// Same flow as LoadItemByBarcode, except that errors are shown to the user through
        /// HandleUiException before null is returned.
        /// </summary>
        public async Task<LoyItem> LoadItemByItemId(string itemId)
        {
            this.IsLoading = true;

            this.Item = null;

            try
            {
                this.Item = await this.itemService.GetItemAsync(itemId);
            }
            catch (Exception e)
            {
                this.HandleUiException(e);
            }
            finally
            {
                this.IsLoading = false;
            }

            return item;
        }

        /// <summary>
        /// Switches from list picking to item view. If no shopping list is checked, it shows a
        /// message and stays in picking mode with selectedShoppingLists left null.
        /// </summary>
        void ShoppingListsSelected()
        {
            this.selectedShoppingLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Shopping && x.IsChecked).ToList();

            if (this.selectedShoppingLists == null || selectedShoppingLists.Count == 0)
            {
                this.selectedShoppingLists = null;

                this.HandleUiException(null, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("ScanPayGoPage_SelectShoppingLists"));

                return;
            }

            this.ShoppingListsVisible = false;

            this.ShoppingListItemsVisible = true;

            this.UpdateShoppingListItems();

            // Single selection is set last, after ShoppingListItems already holds OneListItem
            // entries.
            this.ShoppingListSelectionMode = SelectionMode.Single;
        }

        /// <summary>
        /// Resets to picking mode: it forgets the chosen lists, shows the user's shopping lists
        /// sorted by description, and allows multiple selection.
        /// </summary>
        void SelectShoppingLists()
        {
            this.selectedShoppingLists = null;

            this.ShoppingListItems = new ObservableCollection<object>(AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Shopping).OrderBy(x => x.Description));

            this.ShoppingListSelectionMode = SelectionMode.Multiple;

            this.ShoppingListsVisible = true;

            this.ShoppingListItemsVisible = false;

            // Hides the item count while lists rather than items are shown.
            this.ItemCountViewIsVisible = false;
        }

        public void UpdateShoppingLists()
        {
            if (this.ShoppingListItems == null)
            {
                return;
            }

            // Rebuilds only in item mode, judged by the first element's type; an empty collection
            // is left alone.
            if (this.ShoppingListItems.Count > 0 && this.ShoppingListItems.First() is OneListItem)
            {
                this.UpdateShoppingListItems();
            }
        }

        /// <summary>
        /// Builds the outstanding items in two passes. First it merges the chosen lists, and then
        /// it subtracts what is already in the basket.
        /// </summary>
        void UpdateShoppingListItems()
        {
            if (this.selectedShoppingLists == null || selectedShoppingLists.Count == 0)
            {
                return;
            }

            var listItems = new List<OneListItem>();

            foreach (var oneList in this.selectedShoppingLists)
            {
                foreach (var shoppingListItem in oneList.Items)
                {
                    // Merging needs item, variant and unit of measure all to match. For example,
                    // item X with quantity 2 on one list and 3 on another becomes a single X with
                    // quantity 5.
                    if (listItems.Any(x => x.ItemId == shoppingListItem.ItemId && x.VariantId == shoppingListItem.VariantId && x.UnitOfMeasureId == shoppingListItem.UnitOfMeasureId))
                    {
                        listItems.First(x => x.ItemId == shoppingListItem.ItemId && x.VariantId == shoppingListItem.VariantId && x.UnitOfMeasureId == shoppingListItem.UnitOfMeasureId).Quantity += shoppingListItem.Quantity;
                    }
                    else
                    {
                        // Clones each line so the later subtraction changes only this merged copy,
                        // never the user's own lists.
                        listItems.Add(shoppingListItem.Clone());
                    }
                }
            }
            // Reads the field rather than the property; the constructor's UpdateCount has already
            // filled it through the Basket getter.
            foreach (var basketItem in this.basket.Items)
            {
                // An empty variant or unit on a list line acts as a wildcard, so a list line with
                // no variant is matched by a basket line of any variant of that item.
                if (listItems.Any(x => x.ItemId == basketItem.ItemId && 
                (string.IsNullOrEmpty(x.VariantId) || x.VariantId == basketItem.VariantId) &&
                (string.IsNullOrEmpty(x.UnitOfMeasureId) || x.UnitOfMeasureId == basketItem.UnitOfMeasureId)))
                {
                    OneListItem item = listItems.First(x => x.ItemId == basketItem.ItemId && 
                    (string.IsNullOrEmpty(x.VariantId) || x.VariantId == basketItem.VariantId) &&
                    (string.IsNullOrEmpty(x.UnitOfMeasureId) || x.UnitOfMeasureId == basketItem.UnitOfMeasureId));

                    // Drops the line once the basket covers it. For example, with 5 needed, a
                    // basket quantity of 2 leaves 3, and a basket quantity of 6 removes the line.
                    // Several basket lines for the same item are subtracted one after another.
                    if (basketItem.Quantity >= item.Quantity)
                    {
                        listItems.Remove(item);
                    }
                    else
                    {
                        item.Quantity -= basketItem.Quantity;
                    }
                }
            }

            this.ShoppingListItems = new ObservableCollection<object>(listItems);

            this.ItemCountViewIsVisible = true;

            // The quantity sum is recomputed from the collection just built, so it reflects only
            // what is still outstanding.
            this.UpdateShoppingListQty();
        }     

        /// <summary>
        /// After removal the basket is recalculated locally and the outstanding list is rebuilt, so
        /// a deleted item that was on a chosen list shows up again as needed.
        /// </summary>
        public void DeleteBasketItem(OneListItem item)
        {
            this.Basket.RemoveItem(item);

            this.Basket.CalculateBasket();

            this.UpdateShoppingListItems();

            this.UpdateCount();
            this.UpdateBasketCounter();
            SaveBasket();
        }

        /// <summary>
        /// Sends the basket to the server twice: once to get the calculated Order, then as a save
        /// whose returned lines replace the local ones. It returns null if either call fails.
        /// </summary>
        public async Task<Order> CalculateBasket()
        {
            Order order = null;
            this.IsLoading = true;

            try
            {
                AppData.Basket.StoreId = AppData.ScanPayGoStore.Id;

                if (AppData.UserLoggedOn != null)
                {
                    // Uses the first card of the logged-on user; if the user has no cards, the
                    // exception is caught below and reported as a calculation error.
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards[0].Id;
                }

                order = await this.oneListService.OneListCalculateAsync(AppData.Basket);

                var savedBasket = await this.oneListService.OneListSaveAsync(AppData.Basket, true);
                AppData.Basket.Items = savedBasket.Items;
                AppData.Basket.CalculateBasket();
            }
            catch (Exception ex)
            {
                this.HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_HomeModelCalculateBasketMessage"));
            }
            finally
            {
                // Runs even after a failure, so the cached Basket property points at
                // AppData.Basket and bindings are notified.
                this.Basket = AppData.Basket;
                this.IsLoading = false;
            }

            return order;
        }

        /// <summary>
        /// Handler for pull-to-refresh: saves the basket to the server and adopts its lines (unless
        /// a line was scanned or changed meanwhile; the next save sends it), without the separate
        /// calculate call, keeps them on the device, and ends the refresh spinner in finally.
        /// </summary>
        public async void CalculateBasketCommand()
        {
            IsRefreshing = true;

            try
            {
                AppData.Basket.StoreId = AppData.ScanPayGoStore.Id;

                if (AppData.UserLoggedOn != null)
                {
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards[0].Id;
                }

                // Pairs each line with its quantity at send time, because a quantity change on an
                // existing line object would not show up if only the lines were compared. Any line
                // added, removed or changed during the await makes the sequences differ, and the
                // local lines are kept.
                var sent = AppData.Basket.Items.Select(x => (x, x.Quantity)).ToList();
                var savedBasket = await this.oneListService.OneListSaveAsync(AppData.Basket, true);
                if (sent.SequenceEqual(AppData.Basket.Items.Select(x => (x, x.Quantity))))
                    AppData.Basket.Items = savedBasket.Items;
                // The local recalculation, counter updates and local save run whether or not the
                // server lines were adopted.
                AppData.Basket.CalculateBasket();
                this.UpdateCount();
                this.UpdateBasketCounter();
                SaveBasket();
            }
            catch (Exception ex)
            {
                this.HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_HomeModelCalculateBasketMessage"));
            }
            finally
            {
                this.Basket = AppData.Basket;
                IsRefreshing = false;
            }

        }

        /// <summary>
        /// In picking mode it sums the quantities of all checked shopping lists, without any basket
        /// deduction. In item mode it sums the outstanding quantities shown. The first branch needs
        /// a logged-on user.
        /// </summary>
        public void UpdateShoppingListQty()
        {
            this.ShoppingListItemQty = 0.0m;

            if (this.selectedShoppingLists == null || selectedShoppingLists.Count == 0)
            {
                foreach (var list in AppData.UserLoggedOn.OneLists.Where(x => x.IsChecked && x.ListType == ListType.Shopping))
                {
                    foreach (var item in list.Items)
                    {
                        this.ShoppingListItemQty += item.Quantity;
                    }
                }
            }
            else
            {
                foreach (var item in this.ShoppingListItems)
                {
                    // In item mode every entry is a OneListItem; the cast skips anything else.
                    OneListItem oneListItem = item as OneListItem;

                    if (oneListItem != null)
                    {
                        this.ShoppingListItemQty += oneListItem.Quantity;
                    }
                }
            }
        }
    }
}
