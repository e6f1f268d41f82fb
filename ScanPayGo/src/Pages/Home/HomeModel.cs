/*
 * View model for the scan page. It looks up items by barcode, adds them to or removes them from
 * the shared basket in AppData.Basket, writes that basket to the local store, and sends it to the
 * service to be saved or priced. It also ranges beacons to set a store id, and builds the grouped
 * shopping list (OneListHeaders) from the logged-on user's checked wish lists, less what the
 * basket already holds. Three 3-second timers hide the two snackbars and the per-item quantity
 * view. In the constructor the timers are created before ClearQuantityView stops one of them, and
 * ListOfFilters is filled before UpdateShoppingList reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Infrastructure.Data.Sqlite.ScanPayGo.OneLists;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Beacon;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Base.Loyalty;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Domain.Services.ScanPayGo.Beacon;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Shared;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Shiny;
using Shiny.Beacons;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace ScanPayGo.Pages.Home
{
    public class HomeModel : BaseModel
    {
        /// <summary>
        /// Static, so every HomeModel instance shares one value; the Count setter raises the change
        /// only on the instance it is called through.
        /// </summary>
        private static int count;
        private readonly ItemService itemService;
        private readonly OneListService oneListService;
        private readonly SharedService sharedService;
        private readonly StoreService storeService;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the elapsed handlers
        /// below set bound properties off the UI thread.
        /// </summary>
        private readonly Timer snackBarTimer;
        private readonly Timer snackBarItemNotFoundTimer;

        private readonly Timer showQuantityTimer;

        private string snackBarDescription;
        private bool snackBarIsVisible;
        private bool snackBarItemNotFoundIsVisible;
        private LoyItem item;
        /// <summary>
        /// Refreshed from AppData.Basket each time Basket is read, so it only mirrors the shared
        /// basket.
        /// </summary>
        private OneList basket;
        private string selectedItemId;
        private List<string> scannerPages;
        private bool scannerPagesSwipeEnabled;
        private List<OneListHeader> oneListHeaders;
        private List<OneList> oneLists;
        private ObservableCollection<object> selectedOneLists;
        private List<Filter> listOfFilters;
        private bool oneListSelectionVisible;
        private bool toggleListFiltering;
        private bool isLoading;
        private bool scanDirectlyToBasket;
        private bool isListEmptyVisible;
        private string listEmpty;
        private CancellationTokenSource cts;
        private List<BeaconData> beaconDatas;
        /// <summary>
        /// Beacon ranging subscription; it is non-null only between StartScanning and StopScanning.
        /// </summary>
        private IDisposable scanSub;
        private readonly BeaconService beaconService;
        private bool isRefreshing;
        private string scannedStoreId;

        public HomeModel()
        {
            // Each HomeModel builds its own services over new repository instances; none are
            // shared between instances.
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());
            sharedService = new SharedService(new SharedRepository());
            storeService = new StoreService(new StoreRepository());
            beaconService = new BeaconService();

            IsLoading = false;

            //Setup the snackbar confirmation timer
            snackBarTimer = new Timer(3000);
            snackBarTimer.Elapsed += SnackBarTimerOnElapsed;

            //Setup the item not found snackbar timer
            snackBarItemNotFoundTimer = new Timer(3000);
            snackBarItemNotFoundTimer.Elapsed += SnackBarItemNotFoundTimerOnElapsed;

            //Setup the item quantity view timer
            showQuantityTimer = new Timer(3000);
            showQuantityTimer.Elapsed += ShowQuantityTimerOnElapsed;
            // Needs showQuantityTimer to exist already and reads Basket.Items, so AppData.Basket
            // and its Items must be set before a HomeModel is constructed.
            ClearQuantityView();

            // Going through the property setter writes the value just read back to preferences;
            // the default when nothing is stored is false.
            ScanDirectlyToBasket = PreferenceUtils.GetBool(PreferenceUtils.ScanDirectlyToBasket, false);
            SelectedOneLists = new ObservableCollection<object>();

            OneListHeaders = new List<OneListHeader>();

            // Default starts selected. UpdateShoppingList calls Find(...).Selected on the Default
            // and both alphabetical entries, so those three must stay in the list. No
            // StoreOptimization entry is added here.
            ListOfFilters = new List<Filter>();
            ListOfFilters.Add(new Filter
            {
                Description = AppResources.ResourceManager.GetString("ScanPage_Default"),
                Selected = true,
                SelectedFilter = Filter.FilterType.Default
            });
            ListOfFilters.Add(new Filter
            {
                Description = AppResources.ResourceManager.GetString("ScanPage_ProductGroup"),
                Selected = false,
                SelectedFilter = Filter.FilterType.ProductGroup
            });
            ListOfFilters.Add(new Filter
            {
                Description = AppResources.ResourceManager.GetString("ScanPage_AlphabeticalAscending"),
                Selected = false,
                SelectedFilter = Filter.FilterType.AlphabeticalAscending
            });
            ListOfFilters.Add(new Filter
            {
                Description = AppResources.ResourceManager.GetString("ScanPage_AlphabeticalDescending"),
                Selected = false,
                SelectedFilter = Filter.FilterType.AlphabeticalDescending
            });

            // UpdateShoppingList is async void, so the constructor carries on without waiting for
            // the lists to load.
            UpdateShoppingList();

            // CalculateBasketCommand drives IsRefreshing, so a bound refresh view shows progress
            // until the save round trip ends.
            RefreshCommand = new Command(CalculateBasketCommand);
            
            // Fire-and-forget. It does nothing when AppData.Environment was loaded by an earlier
            // instance.
            LoadEnvironment();
        }

        public ICommand RefreshCommand { get; }

        /// <summary>
        /// The getter always returns AppData.Basket. The setter stores its value, but the next read
        /// replaces it, so assigning here mainly raises the Basket change notification.
        /// </summary>
        public OneList Basket
        {
            get
            {
                this.basket = AppData.Basket;
                return this.basket;
            }
            set
            {
                this.basket = value;
                this.NotifyPropertyChanged("Basket");
            }
        }

        public LoyItem Item
        {
            get => item;
            set
            {
                item = value;
                NotifyPropertyChanged("Item");
            }
        }

        public int Count
        {
            get => count;
            set
            {
                count = value;
                NotifyPropertyChanged("Count");
            }
        }

        public string ScannedStoreId
        {
            get => scannedStoreId;
            set
            {
                scannedStoreId = value;
                NotifyPropertyChanged("ScannedStoreId");
            }
        }

        public List<BeaconData> BeaconDatas
        {
            get => beaconDatas;
            set
            {
                beaconDatas = value;
                NotifyPropertyChanged("BeaconDatas");
            }
        }

        public string SelectedItemId
        {
            get => selectedItemId;
            set
            {
                selectedItemId = value;
                NotifyPropertyChanged("SelectedItemId");
            }
        }

        /// <summary>
        /// Reads the "SecondaryColor" entry from the application resources on each get, so that key
        /// must exist and hold a Color.
        /// </summary>
        public Color BadgeBackgroundColor =>
            (Color) Application.Current.Resources["SecondaryColor"];

        public Color BadgeTextColor => Color.White;

        public string SnackBarDescription
        {
            get => snackBarDescription;
            set
            {
                snackBarDescription = value;
                NotifyPropertyChanged("SnackBarDescription");
            }
        }

        public List<Filter> ListOfFilters
        {
            get => listOfFilters;
            set
            {
                listOfFilters = value;
                NotifyPropertyChanged("ListOfFilters");
            }
        }

        public bool SnackBarIsVisible
        {
            get => snackBarIsVisible;
            set
            {
                snackBarIsVisible = value;
                NotifyPropertyChanged("SnackBarIsVisible");
            }
        }
	
        public string ListEmpty
        {
            get => listEmpty;
            set
            {
                listEmpty = value;
                NotifyPropertyChanged("ListEmpty");
            }
        }

        public bool IsListEmptyVisible
        {
            get => isListEmptyVisible;
            set
            {
                isListEmptyVisible = value;
                NotifyPropertyChanged("IsListEmptyVisible");
            }
        }

        public bool SnackBarItemNotFoundIsVisible
        {
            get => snackBarItemNotFoundIsVisible;
            set
            {
                snackBarItemNotFoundIsVisible = value;
                NotifyPropertyChanged("SnackBarItemNotFoundIsVisible");
            }
        }

        public List<string> ScannerPages
        {
            get => scannerPages;
            set
            {
                scannerPages = value;
                NotifyPropertyChanged("ScannerPages");
            }
        }

        public bool ScannerPagesSwipeEnabled
        {
            get => scannerPagesSwipeEnabled;
            set
            {
                scannerPagesSwipeEnabled = value;
                NotifyPropertyChanged("ScannerPagesSwipeEnabled");
            }
        }

        public List<OneListHeader> OneListHeaders
        {
            get => oneListHeaders;
            set
            {
                oneListHeaders = value;
                NotifyPropertyChanged("OneListHeaders");
            }
        }

        public List<OneList> OneLists
        {
            get => oneLists;
            set
            {
                oneLists = value;
                NotifyPropertyChanged("OneLists");
            }
        }

        /// <summary>
        /// Notifies only when a different collection instance is assigned; changes inside the
        /// collection rely on its own events.
        /// </summary>
        public ObservableCollection<object> SelectedOneLists
        {
            get => selectedOneLists;
            set
            {
                if (selectedOneLists != value)
                {
                    selectedOneLists = value;
                   NotifyPropertyChanged("SelectedOneLists");
                }
               
            }
        }

        /// <summary>
        /// Backed by toggleListFiltering; the field and property names differ.
        /// </summary>
        public bool ToggleListFilteringVisible
        {
            get => toggleListFiltering;
            set
            {
                toggleListFiltering = value;
                NotifyPropertyChanged("ToggleListFilteringVisible");
            }
        }

        public bool OneListSelectionVisible
        {
            get => oneListSelectionVisible;
            set
            {
                oneListSelectionVisible = value;
                NotifyPropertyChanged("OneListSelectionVisible");
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Every assignment is written to preferences at once, so the choice survives restarts.
        /// </summary>
        public bool ScanDirectlyToBasket
        {
            get => scanDirectlyToBasket;
            set
            {
                scanDirectlyToBasket = value;
                PreferenceUtils.SetBool(PreferenceUtils.ScanDirectlyToBasket, value);
                NotifyPropertyChanged("ScanDirectlyToBasket");
            }
        }

        /// <summary>
        /// Returns null when the lookup throws, and in that case shows the item-not-found snackbar
        /// for any failure, network errors included. If the service returns null without throwing,
        /// null is returned and no snackbar is shown.
        /// </summary>
        public async Task<LoyItem> LoadItemByBarcode(string barcode)
        {
            IsLoading = true;
            LoyItem item = null;
            try
            {
                item = await
                    itemService.GetItemByBarcodeAsync(barcode, ScanPayGoAppData.AppSetup.DefaultWebStore);
            }
            catch (Exception)
            {
                ShowSnackBar();
            }
            finally
            {
                IsLoading = false;
            }

            return item;
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                NotifyPropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Assigns AppData.Basket through the setter only so that bindings to Basket are told to
        /// re-read it.
        /// </summary>
        public void ReloadData()
        {
            Basket = AppData.Basket;
        }

        /// <summary>
        /// async void so it can be the RefreshCommand action. The basket is stamped with the
        /// default web store, saved through the service, given the item lines the service returns,
        /// and then recalculated locally.
        /// </summary>
        public async void CalculateBasketCommand()
        {
            IsRefreshing = true;

            try
            {
	            AppData.Basket.StoreId = ScanPayGoAppData.AppSetup.DefaultWebStore;
                var result =
                    await oneListService.OneListSaveAsync(AppData.Basket, true);

                AppData.Basket.Items = result.Items;

                AppData.Basket.CalculateBasket();
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_HomeModelCalculateBasketMessage"));
            }
            finally
            {
                // Runs on success and failure alike, so the UI re-reads the basket before the
                // refresh indicator is cleared.
                ReloadData();
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Must finish before beacon matches can occur; the ranging callback ignores every beacon
        /// while BeaconDatas is null or empty.
        /// </summary>
        public async Task LoadBeaconData()
        {
            BeaconDatas = await beaconService.GetBeaconDataAsync();
        }
        
        public void StartScanning()
        {
            var manager = ShinyHost.Resolve<IBeaconRangingManager>();
            // Fixed region UUID with major and minor 0. Beacons reported for this region are then
            // matched against BeaconDatas below.
            var region = new BeaconRegion("LS SPG", new Guid("B9407F30-F5F8-466E-AFF9-25556B57FE6D"), 0, 0);

            scanSub = manager.WhenBeaconRanged(region).Subscribe(beacon =>
            {
                // Beacons of Unknown proximity are ignored.
                if (beacon.Proximity == Proximity.Unknown || (BeaconDatas == null || BeaconDatas.Count == 0))
                    return;

                // Only Store-type entries are considered, and UUIDs are compared
                // case-insensitively. A Major or Minor of 0 in the data acts as a wildcard: an
                // entry with Major 0 and Minor 5 matches a beacon with Major 12 and Minor 5, but
                // not one with Minor 6. The first entry that matches wins.
                var match = BeaconDatas?.FirstOrDefault(x =>
                    x.DataType == BeaconData.BeaconDataType.Store &&
                    (x.Uuid.ToLower() == beacon.Uuid.ToString().ToLower() &&
                     (x.Major == 0 || x.Major == beacon.Major) &&
                     (x.Minor == 0 || x.Minor == beacon.Minor)));

                // Without a match, ScannedStoreId keeps whatever store was last detected.
                if (match != null)
                {
                    ScannedStoreId = match.Data;
                }
            });
        }

        /// <summary>
        /// Disposing ends the ranging subscription. The null-conditional call makes calling this
        /// when not scanning a no-op.
        /// </summary>
        public void StopScanning()
        {
            this.scanSub?.Dispose();
            this.scanSub = null;
        }

        /// <summary>
        /// Failures are swallowed and leave AppData.Environment null, so the next HomeModel
        /// constructed tries again.
        /// </summary>
        private async void LoadEnvironment()
        {
            if (AppData.Environment != null)
                return;

            try
            {
                AppData.Environment = await sharedService.GetOmniEnvironmentAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts basket lines, not units: one line with quantity 3 adds 1.
        /// </summary>
        public void UpdateCount()
        {
            Count = Basket.Items.Count;
        }

        /// <summary>
        /// Logged-out users get only the scanner page with swiping off. Logged-on users also get
        /// the shopping list page and can swipe to it.
        /// </summary>
        public void UpdatePages()
        {
            if (AppData.UserLoggedOn == null)
            {
                ScannerPages = new List<string> { "ScannerPage" };
                ScannerPagesSwipeEnabled = false;
            }
            else
            {
                ScannerPages = new List<string> { "ScannerPage", "ShoppingListPage" };
                ScannerPagesSwipeEnabled = true;
            }
        }

        /// <summary>
        /// Undoes the last add. Item holds the item most recently passed to AddItemToBasket, and
        /// the temporary OneListItem only serves as the key for HaveTheSameItemAndVariant, so the
        /// first basket line with the same item and variant is removed.
        /// </summary>
        public void RemoveItemFromBasket()
        {
            SnackBarIsVisible = false;

            var itemToRemove = Basket.Items.FirstOrDefault(x =>
                x.HaveTheSameItemAndVariant(new OneListItem(Item, 1, false, false)));
            Basket.RemoveItem(itemToRemove);
            // SaveBasket is async void and is not awaited, so the count and list below are updated
            // from the in-memory basket before the local store write finishes.
            SaveBasket();

            UpdateCount();
            UpdateShoppingList();
        }

        /// <summary>
        /// Any exception from the lookup or from the overload it calls lands in this catch and is
        /// shown as the add-item error.
        /// </summary>
        public async Task AddItemToBasket(string barcode)
        {
            IsLoading = true;

            try
            {
                var item = await itemService.GetItemByBarcodeAsync(barcode, ScanPayGoAppData.AppSetup.DefaultWebStore);
                AddItemToBasket(item);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_HomeModelAddItemToBasketMessage"));
            }
            finally
            {
                IsLoading = false;
            }

            // On success UpdateShoppingList runs twice, once inside the overload and once here; on
            // failure it runs only here.
            UpdateShoppingList();
        }

        /// <summary>
        /// Item is set first so that RemoveItemFromBasket and the snackbar refer to this item. The
        /// basket, count and snackbar all change before the save is started.
        /// </summary>
        public void AddItemToBasket(LoyItem item, decimal qty = 1)
        {
            Item = item;
            Basket.AddItem(new OneListItem(item, qty), true);
            UpdateCount();
            ShowSnackBar(item);

            try
            {
                SaveBasket();
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_HomeModelAddItemToBasketMessage"));
            }

            UpdateShoppingList();
        }

        /// <summary>
        /// Deletes the stored basket and then saves the current one, each through its own
        /// OneListContext that is disposed once its call ends. Callers cannot await it, and any
        /// failure is silently ignored.
        /// </summary>
        private async void SaveBasket()
        {
            try
            {
                using (var oneListContext = new OneListContext())
                {
                    await oneListContext.DeleteBasket();
                }

                using (var oneListContext = new OneListContext())
                {
                    await oneListContext.SaveBasket(this.Basket);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike CalculateBasketCommand, this asks the service to calculate and returns the
        /// resulting Order without touching the basket items, apart from stamping its StoreId. It
        /// returns null after showing the error dialog when the call fails.
        /// </summary>
        public async Task<Order> CalculateBasket()
        {
            Order result = null;

            IsLoading = true;
            try
            {
	            AppData.Basket.StoreId = ScanPayGoAppData.AppSetup.DefaultWebStore;
                result =
                    await oneListService.OneListCalculateAsync(AppData.Basket);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_HomeModelCalculateBasketMessage"));
            }
            finally
            {
                IsLoading = false;
            }

            return result;
        }

        /// <summary>
        /// Stop then Start restarts the 3-second countdown, so back-to-back scans keep the snackbar
        /// up: scans at 0 s and 2 s hide it at about 5 s.
        /// </summary>
        public void ShowSnackBar(LoyItem item)
        {
            SnackBarDescription = item.Description;
            SnackBarIsVisible = true;
            snackBarTimer.Stop();
            snackBarTimer.Start();
        }

        /// <summary>
        /// Shares SnackBarDescription with the item snackbar but has its own visibility flag and
        /// timer, so both can be shown at once.
        /// </summary>
        public void ShowSnackBar()
        {
            SnackBarDescription = AppResources.ResourceManager.GetString("ScanPage_ItemNotFound");
            SnackBarItemNotFoundIsVisible = true;
            snackBarItemNotFoundTimer.Stop();
            snackBarItemNotFoundTimer.Start();
        }

        /// <summary>
        /// Hides every basket line's quantity view and cancels any pending auto-hide.
        /// </summary>
        public void ClearQuantityView()
        {
            showQuantityTimer.Stop();
            foreach (OneListItem basketItem in Basket.Items)
                basketItem.QtyIsVisible = false;
        }

        /// <summary>
        /// Only one line shows its quantity at a time. First throws when no basket line has this
        /// itemId, and when several lines share the id only the first is shown.
        /// </summary>
        public void StartQuantityTimer(string itemId)
        {
            showQuantityTimer.Stop();
            foreach (OneListItem basketItem in Basket.Items)
                basketItem.QtyIsVisible = false;

            Basket.Items.First(x => x.ItemId == itemId).QtyIsVisible = true;

            // Kept so the elapsed handler knows which line to hide after 3 seconds.
            SelectedItemId = itemId;
            showQuantityTimer.Start();
        }

        /// <summary>
        /// Hides the line found by SelectedItemId, so the line hidden is the one from the latest
        /// StartQuantityTimer call.
        /// </summary>
        private void ShowQuantityTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            showQuantityTimer.Stop();
            Basket.Items.First(x => x.ItemId == SelectedItemId).QtyIsVisible = false;
        }

        /// <summary>
        /// One-shot: stopping prevents another Elapsed until ShowSnackBar(item) restarts the timer.
        /// </summary>
        private void SnackBarTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            snackBarTimer.Stop();
            SnackBarIsVisible = false;
        }

        private void SnackBarItemNotFoundTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            snackBarItemNotFoundTimer.Stop();
            SnackBarItemNotFoundIsVisible = false;
        }

        /// <summary>
        /// async void, so callers cannot await it; a failing service call is shown to the user and
        /// ends it. It returns at once when no user is logged on.
        /// </summary>
        public async void UpdateShoppingList()
        {
            if (AppData.UserLoggedOn == null)
                return;

            try
            {
                // Server lists are fetched only when no lists are cached or none of them is a wish
                // list. Cards[0] is used, so a logged-on user must have at least one card.
                if (AppData.UserLoggedOn.OneLists == null ||
                    AppData.UserLoggedOn.OneLists.Any(x => x.ListType == ListType.Wish) == false)
                {
                    var oneLists = await oneListService.OneListGetByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id,
                        ListType.Wish, true);
                    AppData.UserLoggedOn.OneLists = oneLists;
                }

                //Load the item categories async
                if (AppData.ItemCategories == null)
                    await LoadItemCategories();

                // Wish lists that came back without items are filled with the items of a separate
                // by-id fetch.
                foreach (var oneList in AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish))
                {
                    if (oneList.Items == null || oneList.Items.Any() == false)
                    {
                        var items = await oneListService.OneListGetByIdAsync(oneList.Id, true);
                        oneList.Items = items.Items;
                    }
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_ShoppingListModelLoadingMessage"));
                return;
            }

            // The first call takes the user's wish lists as they are. Later calls keep OneLists
            // unless the checks below find it out of step with the server copy.
            if (OneLists == null)
                OneLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish)
                    .ToList();

            // If a list shown here differs from the one loaded from the server, replace it with the latest
            if (AppData.UserLoggedOn.OneLists != null)
            {
                // OneLists is rebuilt when the list counts differ, when a shown list is gone, when
                // item counts differ, or when a shown item id is missing from the server list.
                if (OneLists.Count != AppData.UserLoggedOn.OneLists.Count)
                {
                    OneLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish)
                        .ToList();
                }
                else
                {
                    // Assigning OneLists inside this loop swaps the field for a new list object,
                    // while the enumerator keeps walking the old one, so no collection-modified
                    // error arises.
                    foreach (var list in OneLists)
                    {
                        if (AppData.UserLoggedOn.OneLists.Any(x => x.Id == list.Id))
                        {
                            var newOneList = AppData.UserLoggedOn.OneLists.Find(x => x.Id == list.Id);
                            if (list.Items != null)
                            {
                                if (list.Items.Count != newOneList.Items.Count)
                                {
                                    OneLists = AppData.UserLoggedOn.OneLists.Where(x =>
                                            x.ListType == ListType.Wish)
                                        .ToList();
                                }
                                else
                                {
                                    foreach (var listItem in list.Items)
                                    {
                                        if (newOneList.Items.Any(x => x.ItemId == listItem.ItemId) == false)
                                        {
                                            OneLists = AppData.UserLoggedOn.OneLists.Where(x =>
                                                    x.ListType == ListType.Wish)
                                                .ToList();
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            OneLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish)
                                .ToList();
                        }
                    }
                }
            }

            // Only lists the user has checked contribute rows.
            var onlyCheckedLists = OneLists.FindAll(x => x.IsChecked);
            var oneListHeaders = new List<OneListHeader>();

            foreach (var shoppingList in onlyCheckedLists)
            {
                // The selected filter picks the header for each item, in priority order
                // StoreOptimization, ProductGroup, Default, then the two alphabetical modes.
                // listHeader is used without a null check below, so one of these filters must be
                // selected.
                foreach (var shoppingListItem in shoppingList.Items)
                {
                    OneListHeader listHeader = null;

                    if (ListOfFilters.Any(x => x.SelectedFilter == Filter.FilterType.StoreOptimization && x.Selected))
                    {
                        // Groups by item Location. Items with no location share a single header
                        // titled with the unknown-location text.
                        listHeader = oneListHeaders.FirstOrDefault(x => x.Title == shoppingListItem.Location);

                        if (listHeader == null)
                        {
                            if (string.IsNullOrEmpty(shoppingListItem.Location))
                            {
                                listHeader = oneListHeaders.FirstOrDefault(x =>
                                    x.Title == AppResources.ResourceManager.GetString("ScanPage_UnknownLocation"));

                                if (listHeader == null)
                                {
                                    listHeader =
                                        new OneListHeader
                                        {
                                            Title = AppResources.ResourceManager.GetString("ScanPage_UnknownLocation"),
                                            HasFooter = true
                                        };
                                    oneListHeaders.Add(listHeader);
                                }
                            }
                            else
                            {
                                listHeader = new OneListHeader
                                {
                                    Title = shoppingListItem.Location,
                                    HasFooter = true
                                };
                                oneListHeaders.Add(listHeader);
                            }
                        }
                    }
                    else if (ListOfFilters.Any(x => x.SelectedFilter == Filter.FilterType.ProductGroup && x.Selected))
                    {
                        // Looks up headers by SortingId, which holds the product group id, because
                        // the title holds the description from GetProductGroupTitle. Items with no
                        // group go under the unknown-location header.
                        listHeader = oneListHeaders.FirstOrDefault(x => x.SortingId == shoppingListItem.ProductGroup);

                        if (listHeader == null)
                        {
                            if (string.IsNullOrEmpty(shoppingListItem.ProductGroup))
                            {
                                listHeader = oneListHeaders.FirstOrDefault(x =>
                                    x.Title == AppResources.ResourceManager.GetString("ScanPage_UnknownLocation"));

                                if (listHeader == null)
                                {
                                    listHeader =
                                        new OneListHeader
                                        {
                                            Title = AppResources.ResourceManager.GetString("ScanPage_UnknownLocation"),
                                            HasFooter = true
                                        };
                                    oneListHeaders.Add(listHeader);
                                }
                            }
                            else
                            {
                                listHeader = new OneListHeader
                                {
                                    Title = GetProductGroupTitle(shoppingListItem.ProductGroup),
                                    SortingId = shoppingListItem.ProductGroup,
                                    HasFooter = true
                                };
                                oneListHeaders.Add(listHeader);
                            }
                        }
                    }
                    else if (ListOfFilters.Find(x => x.SelectedFilter == Filter.FilterType.Default).Selected)
                    {
                        listHeader = oneListHeaders.FirstOrDefault(x => x.Title == shoppingList.Description);

                        if (listHeader == null)
                        {
                            listHeader = new OneListHeader
                            {
                                Title = shoppingList.Description,
                                HasFooter = true
                            };
                            oneListHeaders.Add(listHeader);
                        }
                    }
                    else if (ListOfFilters.Find(x => x.SelectedFilter == Filter.FilterType.AlphabeticalAscending)
                        .Selected)
                    {
                        listHeader = oneListHeaders.FirstOrDefault(x => x.Title == shoppingList.Description);

                        if (listHeader == null)
                        {
                            listHeader = new OneListHeader
                            {
                                Title = shoppingList.Description,
                                HasFooter = true
                            };
                            oneListHeaders.Add(listHeader);
                        }
                    }
                    else if (ListOfFilters.Find(x => x.SelectedFilter == Filter.FilterType.AlphabeticalDescending)
                        .Selected)
                    {
                        listHeader = oneListHeaders.FirstOrDefault(x => x.Title == shoppingList.Description);

                        if (listHeader == null)
                        {
                            listHeader = new OneListHeader
                            {
                                Title = shoppingList.Description,
                                HasFooter = true
                            };
                            oneListHeaders.Add(listHeader);
                        }
                    }

                    // Lines with the same item, variant and unit under one header are merged by
                    // adding quantities. For example, list X with item A qty 2 and list Y with A
                    // qty 1 in the same product group give one row of qty 3.
                    var existingOneListItem = listHeader.FirstOrDefault(x => x.ItemId == shoppingListItem.ItemId &&
                                                                             x.VariantId ==
                                                                             shoppingListItem.VariantId &&
                                                                             x.UnitOfMeasureId ==
                                                                             shoppingListItem.UnitOfMeasureId);

                    if (existingOneListItem != null)
                    {
                        existingOneListItem.Quantity += shoppingListItem.Quantity;
                    }
                    else
                    {
                        // A clone is stored so that merging quantities and the basket subtraction
                        // below never change the user's own list items.
                        listHeader.Add(shoppingListItem.Clone());
                    }
                }
            }

            // Each header is rebuilt with its items ordered by ItemDescription, while the headers
            // keep their order. The rebuilt headers copy only Title and HasFooter, so SortingId is
            // not carried over.
            if (ListOfFilters.Find(x => x.SelectedFilter == Filter.FilterType.AlphabeticalAscending).Selected)
            {
                var orderedListHeaders = new List<OneListHeader>();

                foreach (var item in oneListHeaders)
                {
                    var newItem = new OneListHeader
                    {
                        Title = item.Title,
                        HasFooter = item.HasFooter
                    };

                    newItem.AddRange(item.OrderBy(x => x.ItemDescription));
                    orderedListHeaders.Add(newItem);
                }

                oneListHeaders = new List<OneListHeader>(orderedListHeaders);
            }

            if (ListOfFilters.Find(x => x.SelectedFilter == Filter.FilterType.AlphabeticalDescending).Selected)
            {
                var orderedListHeaders = new List<OneListHeader>();

                foreach (var item in oneListHeaders)
                {
                    var newItem = new OneListHeader
                    {
                        Title = item.Title,
                        HasFooter = item.HasFooter
                    };

                    newItem.AddRange(item.OrderByDescending(x => x.ItemDescription));
                    orderedListHeaders.Add(newItem);
                }

                oneListHeaders = new List<OneListHeader>(orderedListHeaders);
            }

            // Removes what is already in the basket. A list item with empty variant or unit
            // matches any basket variant or unit. If the list wants 3 and the basket holds 1, the
            // row shows 2; if the basket holds 3 or more, the row goes. Each header is checked, so
            // one basket line can reduce rows in several headers.
            foreach (var oneListItem in AppData.Basket.Items)
            {
                foreach (var oneListHeader in oneListHeaders)
                {
                    var item = oneListHeader.FirstOrDefault(x => x.ItemId == oneListItem.ItemId && (string.IsNullOrEmpty(x.VariantId) || x.VariantId == oneListItem.VariantId) &&
                                                                (string.IsNullOrEmpty(x.UnitOfMeasureId) || x.UnitOfMeasureId == oneListItem.UnitOfMeasureId));
                    if (item != null)
                    {
                        if (item.Quantity <= oneListItem.Quantity)
                        {
                            oneListHeader.Remove(item);
                        }
                        else
                        {
                            item.Quantity -= oneListItem.Quantity;
                        }
                    }
                }
            }

            // ToList takes a snapshot, so empty headers can be removed from oneListHeaders while
            // iterating.
            foreach (var oneListHeader in oneListHeaders.Where(x => x.Count == 0).ToList())
            {
                oneListHeaders.Remove(oneListHeader);
            }

            //Add one empty List Header with no footer to make the last list item visible
            oneListHeaders.Add(new OneListHeader {HasFooter = false});

            // Assigned once at the end, so bindings see only the finished grouping.
            OneListHeaders = oneListHeaders;
        }

        /// <summary>
        /// Failures are swallowed and leave AppData.ItemCategories null, so the next
        /// UpdateShoppingList tries again.
        /// </summary>
        private async Task LoadItemCategories()
        {
            if (AppData.ItemCategories == null)
            {
                try
                {
                    AppData.ItemCategories = await itemService.GetItemCategoriesAsync();
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Searches each category's product groups for the id and returns the first matching
        /// description. The raw id is returned when categories are not loaded or nothing matches;
        /// for example, "PG01" stays "PG01".
        /// </summary>
        private string GetProductGroupTitle(string productGroupId)
        {
            if (AppData.ItemCategories == null)
                return productGroupId;
            
            foreach (var itemCategory in AppData.ItemCategories)
            {
                var productGroup = itemCategory.ProductGroups.FirstOrDefault(x => x.Id == productGroupId);
                if (productGroup != null)
                {
                    return productGroup.Description;
                }
            }
            
            return productGroupId;
        }
        
        /// <summary>
        /// Runs once per checked list in OneLists. Lists linked to more than one card have the item
        /// modified through OneListItemModifyAsync, and other lists have it removed by card. A
        /// failure on one list shows an error and the loop goes on with the next. The shopping list
        /// is rebuilt at the end.
        /// </summary>
        public async Task DeleteItemFromList(OneListItem oneListItem)
        {
            foreach (var onelist in OneLists)
            {
                if (onelist.IsChecked)
                {
                    try
                    {
                        IsLoading = true;

                        if (IsListConnected(AppData.UserLoggedOn.OneLists.Find(x => x.Id == onelist.Id)))
                        {
                            await oneListService.OneListItemModifyAsync(
                                AppData.UserLoggedOn.OneLists.Find(x => x.Id == onelist.Id).Id, oneListItem, true, false);
                        }
                        else
                        {
                            await oneListService.OneListRemoveItemAsync(AppData.UserLoggedOn, ListType.Wish,
                                AppData.UserLoggedOn.Cards[0].Id, oneListItem,
                                AppData.UserLoggedOn.OneLists.Find(x => x.Id == onelist.Id).Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"),
                            AppResources.ResourceManager.GetString(
                                "Error_ShoppingListItemDeletingItemMessage"));
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
            }

            UpdateShoppingList();
        }

        /// <summary>
        /// True only for more than one card link: 2 links give true, while 0 or 1 give false.
        /// CardLinks must not be null.
        /// </summary>
        public bool IsListConnected(OneList list)
        {
            if (list.CardLinks.Count > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A List of items that also carries group data, so it can be bound as one group of a
        /// grouped list. Title names the group, SortingId holds the product group id in
        /// ProductGroup mode, and HasFooter is false only on the trailing spacer header.
        /// </summary>
        public class OneListHeader : List<OneListItem>
        {
            public string OneListId { get; set; }
            public string SortingId { get; set; }

            public string Title { get; set; }

            public bool HasFooter { get; set; }

            public OneListHeader() : base()
            {
            }

            public OneListHeader(IEnumerable<OneListItem> collection) : base(collection)
            {
            }
        }

        public class Filter : Entity
        {
            private bool selected;

            /// <summary>
            /// Values start at 1, so the default value 0 of FilterType matches no named member.
            /// </summary>
            public enum FilterType
            {
                Default = 1,
                AlphabeticalDescending = 2,
                AlphabeticalAscending = 3,
                StoreOptimization = 4,
                ProductGroup = 5
            }

            public string Description { get; set; }
            public FilterType SelectedFilter { get; set; }

            public bool Selected
            {
                get => selected;
                set
                {
                    selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }

            /// <summary>
            /// Clears the backing field directly, so unlike the Selected setter it raises no change
            /// notification and bound views keep showing the old state.
            /// </summary>
            public void Reset()
            {
                this.selected = false;
            }
        }
    }
}
