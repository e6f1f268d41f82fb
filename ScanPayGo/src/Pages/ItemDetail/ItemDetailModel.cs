/*
 * Backs an item detail page. It loads one item by barcode or by item id, and it sets the
 * visibility of the page's add-to-basket and add-to-list options from a bitwise mode. Adding to
 * the basket updates the shared in-memory basket and recalculates it. It then deletes the stored
 * basket, saves the current one and pops the page. The shopping-list methods read and replace
 * AppData.UserLoggedOn.OneLists, so lists created or reloaded here change that shared collection.
 * ShowSnackBar sets ListUpdated, and a timer clears it two seconds later. Load and save failures
 * go to HandleUiException instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using Infrastructure.Data.Sqlite.ScanPayGo.OneLists;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ItemDetail
{
    public class ItemDetailModel : BaseModel
    {
        /// <summary>
        /// Starts at 1 and is sent as the quantity by AddItemToShoppingList; the basket path
        /// ignores it.
        /// </summary>
        int itemQty = 1;
        readonly ItemService itemService;
        readonly OneListService oneListService;
        LoyItem item;
        List<OneList> oneLists;
        /// <summary>
        /// One timer serves every snack bar call, so repeated calls extend a single countdown
        /// rather than starting several.
        /// </summary>
        readonly Timer snackBarTimer;
        bool addToBasketVisible;
        bool addToShoppingListVisible;
        bool isLoading;
        ICommand addToListCommand;
        ICommand addToBasketCommand;
        bool listUpdated;

        public LoyItem Item
        {
            get => item;
            set
            {
                item = value;
                NotifyPropertyChanged("Item");
            }
        }

        public List<OneList> ShoppingLists
        {
            // Each read builds a new list sorted by Description, so edits to the returned list do
            // not reach the backing field; a null field reads as null.
            get => oneLists?.OrderBy(x => x.Description).ToList();
            set
            {
                oneLists = value;
                NotifyPropertyChanged("ShoppingLists");
            }
        }

        public int ItemQty
        {
            get => itemQty;
            set
            {
                itemQty = value;
                NotifyPropertyChanged("ItemQty");
            }
        }

        public bool AddToBasketVisible
        {
            get => addToBasketVisible;
            set
            {
                addToBasketVisible = value;
                NotifyPropertyChanged("AddToBasketVisible");
            }
        }

        public bool ListUpdated
        {
            get => listUpdated;
            set
            {
                listUpdated = value;
                NotifyPropertyChanged("ListUpdated");
            }
        }
        public bool AddToShoppingListVisible
        {
            get => addToShoppingListVisible;
            set
            {
                addToShoppingListVisible = value;
                NotifyPropertyChanged("AddToShoppingListVisible");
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

        public ICommand AddToListCommand
        {
            get => addToListCommand;
            set
            {
                addToListCommand = value;
                NotifyPropertyChanged("AddToListCommand");
            }
        }

        public ICommand AddToBasketCommand
        {
            get => addToBasketCommand;
            set
            {
                addToBasketCommand = value;
                NotifyPropertyChanged("AddToBasketCommand");
            }
        }

        public ItemDetailModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());

            // Interval is in milliseconds; System.Timers.Timer raises Elapsed on a thread-pool
            // thread, so ListUpdated is cleared from there.
            snackBarTimer = new Timer(2000);
            snackBarTimer.Elapsed += SnackBarTimerOnElapsed;

            AddToListCommand = new Command(OpenUpListView);
            AddToBasketCommand = new Command(AddToBasket);
        }

        void SnackBarTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping here makes the timer fire once per ShowSnackBar; without it Elapsed would
            // repeat every two seconds.
            snackBarTimer.Stop();
            ListUpdated = false;
        }

        public void ShowSnackBar()
        {
            ListUpdated = true;
            // Stop then Start restarts the countdown, so a second call one second after the first
            // keeps the flag true until two seconds after the second call.
            snackBarTimer.Stop();
            snackBarTimer.Start();
        }

        void OpenUpListView()
        {
            // With no logged-on user an error is shown and ShoppingLists keeps its previous value.
            if (AppData.UserLoggedOn == null)
            {
                HandleUiException(AppResources.ResourceManager.GetString("Error_ShoppingListNoUser"));
                return;
            }
            // Only Wish lists are exposed; assigning ShoppingLists raises its change notification.
            ShoppingLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish).ToList();
        }

        async void AddToBasket()
        {
            // Quantity is fixed at 1 here regardless of ItemQty, and the basket is recalculated
            // before anything is persisted.
            AppData.Basket.AddItem(new OneListItem(item, 1, false, false), false);
            AppData.Basket.CalculateBasket();
            // Storage failures are swallowed, so the page is still popped and the in-memory basket
            // keeps the item even if saving failed.
            try
            {
                // Deleting before saving, each with its own context, makes the stored basket match
                // the in-memory one instead of adding to an older copy.
                using (var oneListContext = new OneListContext())
                {
                    await oneListContext.DeleteBasket();
                }

                using (var oneListContext = new OneListContext())
                {
                    await oneListContext.SaveBasket(AppData.Basket);
                }
            }
            catch (Exception) { }

            await Application.Current.MainPage.Navigation.PopAsync();
        }

        public async void LoadItemByBarcode(string barcode)
        {
            // Only the barcode lookup toggles IsLoading; LoadItemByItemId leaves it untouched.
            IsLoading = true;
            try
            {
                // The barcode is looked up in the default web store from the app setup.
                Item = await itemService.GetItemByBarcodeAsync(barcode, ScanPayGoAppData.AppSetup.DefaultWebStore);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_ItemDetailLoadItemByBarcodeMessage"),"", null);
            }
            // Reached after success or a handled failure, so loading always ends; on failure Item
            // keeps its previous value.
            IsLoading = false;
        }

        public async void LoadItemByItemId(string itemId)
        {
            try
            {
                Item = await itemService.GetItemAsync(itemId);
            }
            catch (Exception e)
            {
                // The id lookup shows the same message text as the barcode lookup.
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_ItemDetailLoadItemByBarcodeMessage"), "",null);
            }
        }

        public async void AddShoppingList(string result)
        {
            if (AppData.UserLoggedOn != null)
            {
                // The duplicate check ignores case: "Party" matches an existing "party". In that
                // case a popup is shown and nothing is created.
                if (AppData.UserLoggedOn.OneLists.Exists(x => x.Description.ToLower() == result.ToLower()))
                {                    
                    await PopupNavigation.Instance.PushAsync(new PopUpView(AppResources.ResourceManager.GetString("ShoppingListModel_AlreadyExist"), AppResources.ResourceManager.GetString("App_Ok"), null), true);
                    return;
                }

                // The new list is built by the user object and is saved through the service next.
                OneList newOneList = AppData.UserLoggedOn.CreateOneListWithDescription(result);

                try
                {
                    await oneListService.OneListSaveAsync(newOneList, true);
                }
                catch (Exception e)
                {
                    HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"),
                        AppResources.ResourceManager.GetString("Error_ShoppingListModelAddingMessage"),"", null);
                }
                // Runs whether or not saving succeeded, reloading the user's lists from the
                // service so ShoppingLists follows the stored state.
                LoadShoppingList();
            }
        }

        public async void LoadShoppingList()
        {
            if (AppData.UserLoggedOn != null)
            {
                try
                {
                    // Uses the user's first card, and the result replaces the shared OneLists
                    // collection before the Wish filter is applied.
                    AppData.UserLoggedOn.OneLists = await oneListService.OneListGetByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id, ListType.Wish, true);
                    ShoppingLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish).ToList();
                }
                catch (Exception e)
                {
                    HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"),
                        AppResources.ResourceManager.GetString("Error_ShoppingListModelLoadingMessage"), "",null);
                }
            }
        }

        public void SetMode(ItemDetailPage.ItemDetailMode mode)
        {
            // Mode is tested bit by bit, so a value with both bits set shows both options. These
            // flags are only ever set to true here.
            if ((mode & ItemDetailPage.ItemDetailMode.AddToBasket) == ItemDetailPage.ItemDetailMode.AddToBasket)
            {
                AddToBasketVisible = true;
            }
            if ((mode & ItemDetailPage.ItemDetailMode.AddToShoppingList) == ItemDetailPage.ItemDetailMode.AddToShoppingList)
            {
                AddToShoppingListVisible = true;
            }
        }


        public async void AddItemToShoppingList(string shoppingListId)
        {
            IsLoading = true;
            try
            {
                // The chosen list is resolved by id against the user's OneLists, and the current
                // ItemQty is sent with the item.
                await oneListService.OneListAddItemAsync(AppData.UserLoggedOn, ListType.Wish,
                    AppData.UserLoggedOn.Cards[0].Id, Item, ItemQty, AppData.UserLoggedOn.OneLists.Find(x=>x.Id == shoppingListId).Id, false);
            }
            catch (Exception e)
            {
                // Failures here show the handler with empty title and message texts.
                HandleUiException(e, "", "", "", null);
            }
            finally
            {
                IsLoading = false;
                // Clearing the lists after every attempt, successful or not, removes the choices.
                // OpenUpListView must run again to show them.
                ShoppingLists = null;
            }
        }
    }
}
