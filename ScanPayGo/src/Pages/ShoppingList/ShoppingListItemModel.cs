/*
 * Backs a shopping-list page by holding one selected OneList and exposing loading, saving, scanner
 * and selected-item flags that raise property-change notifications. Adding by barcode, deleting,
 * changing quantity and renaming all go through OneListService with the logged-on member's first
 * card. Add and delete then reload the member's shopping lists from the server and re-select the
 * current list by its Id. A three-second timer shows the quantity control on one item at a time
 * and hides it when it elapses. Failures are reported through HandleUiException with localized
 * messages instead of being rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Base;
using MelriVik.Omni.Domain.Services.Base.Image;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;

namespace ScanPayGo.Pages.ShoppingList
{
    class ShoppingListItemModel : BaseModel
    {
        private ItemService itemService;
        private OneListService oneListService;
        private ImageService imageService;

        public ShoppingListItemModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());
            imageService = new ImageService(new ImageRepository());

            // The interval is 3000 ms, and Elapsed is raised on a thread-pool thread rather than
            // the UI thread.
            showQuantityTimer = new Timer(3000);
            showQuantityTimer.Elapsed += ShowQuantityTimerOnElapsed;
        }

        private bool isScannerActive;

        /// <summary>
        /// Assigning this field directly skips NotifyPropertyChanged; the OneList property below
        /// sets it and raises the notification.
        /// </summary>
        public OneList oneList;
        private ObservableCollection<OneListItem> listOfItems;
        private bool isLoading;
        private bool showSavingList;

        private Timer showQuantityTimer;
        private string selectedItemId;

        public ObservableCollection<OneListItem> ListOfItems
        {
            get => listOfItems;

            set
            {
                listOfItems = value;
                NotifyPropertyChanged(nameof(this.ListOfItems));
            }
        }

        /// <summary>
        /// Only one item shows its quantity control at a time, because every item's QtyIsVisible is
        /// cleared before the chosen one is set.
        /// </summary>
        public void StartQuantityTimer(string itemId)
        {
            foreach (var x in OneList.Items)
            {
                x.QtyIsVisible = false;
            }

            // First throws InvalidOperationException when no item in the current list has this
            // itemId.
            OneList.Items.First(x => x.ItemId == itemId).QtyIsVisible = true;

            SelectedItemId = itemId;

            // Stopping before starting restarts the full three seconds, so tapping again within
            // the window extends it instead of letting the earlier countdown hide the new item.
            showQuantityTimer.Stop();
            showQuantityTimer.Start();
        }

        private void ShowQuantityTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer repeats by default, so stopping it here makes each
            // StartQuantityTimer call hide the control once.
            showQuantityTimer.Stop();

            // Runs on a thread-pool thread, so the write is handed to the UI thread. An item removed
            // from OneList.Items during the three-second wait has nothing left to clear.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var item = OneList.Items.FirstOrDefault(x => x.ItemId == SelectedItemId);
                if (item != null)
                    item.QtyIsVisible = false;
            });
        }

        public string SelectedItemId
        {
            get => selectedItemId;

            set
            {
                selectedItemId = value;
                NotifyPropertyChanged(nameof(this.SelectedItemId));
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

        public bool ShowSavingList
        {
            get => showSavingList;

            set
            {
                showSavingList = value;
                NotifyPropertyChanged(nameof(this.ShowSavingList));
            }
        }

        public bool IsScannerActive
        {
            get => isScannerActive;

            set
            {
                isScannerActive = value;
                NotifyPropertyChanged(nameof(this.IsScannerActive));
            }
        }

        public OneList OneList
        {
            get => oneList;

            set
            {
                oneList = value;
                NotifyPropertyChanged(nameof(this.OneList));
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. They get control back at the first
        /// await, while IsLoading is still true.
        /// </summary>
        public async void LoadListOfItems(OneList list)
        {
            try
            {
                IsLoading = true;

                var member = AppData.UserLoggedOn;

                // Only the first card is used, and an empty Cards collection throws into the catch
                // below. The call replaces all of the member's shopping lists, not just this one.
                var result = await oneListService.OneListGetByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id, ListType.Shopping, true);

                member.OneLists = result;

                // member and AppData.UserLoggedOn are the same reference, so this searches the
                // lists just assigned. If the Id is no longer among them, OneList becomes null,
                // the next line throws, and the catch reports a load error.
                OneList = AppData.UserLoggedOn.OneLists.FirstOrDefault(x => x.Id == list.Id);

                OneList.CalculateBasket();
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemLoadItemsMessage"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Resolves the barcode against the default web store and then hands the item to the
        /// overload, which sets and clears IsLoading itself. This method's finally clears it again
        /// afterwards.
        /// </summary>
        public async void AddItemToList(string barcode)
        {
            try
            {
                IsLoading = true;

                var item = await itemService.GetItemByBarcodeAsync(barcode, ScanPayGoAppData.AppSetup.DefaultWebStore);

                await AddItemToList(item);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemAddingItemtoListMessage"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        private async Task AddItemToList(LoyItem item)
        {
            try
            {
                IsLoading = true;

                // The quantity added is always 1. The Find over the member's lists yields the same
                // Id as OneList.Id, but it throws NullReferenceException, caught below, when the
                // list is not in the member's lists.
                await oneListService.OneListAddItemAsync(AppData.UserLoggedOn, ListType.Shopping, AppData.UserLoggedOn.Cards[0].Id, item, 1, AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id, false);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemAddingItemtoListMessage"));
            }
            finally
            {
                IsLoading = false;
            }

            // The reload runs after the finally whether or not the add succeeded, so the view
            // shows the server's state. It is not awaited because LoadListOfItems returns void.
            LoadListOfItems(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id));
        }

        public async void DeleteItem(OneListItem oneListItem)
        {
            try
            {
                IsLoading = true;

                // A list linked to more than one card goes through OneListItemModifyAsync instead
                // of OneListRemoveItemAsync.
                if (IsListConnected(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id)))
                {
                    await oneListService.OneListItemModifyAsync(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id, oneListItem, true, false);
                }
                else
                {
                    await oneListService.OneListRemoveItemAsync(AppData.UserLoggedOn, ListType.Shopping, AppData.UserLoggedOn.Cards[0].Id, oneListItem, AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id);
                }
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemDeletingItemMessage"));
            }
            finally
            {
                IsLoading = false;
            }

            // As in AddItemToList, the reload runs after success or failure and is not awaited.
            LoadListOfItems(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id));
        }

        /// <summary>
        /// True only when there are two or more card links, so a list with one or zero links counts
        /// as unconnected. A null CardLinks throws NullReferenceException.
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
        /// Unlike add and delete, this neither sets IsLoading nor reloads the list. The increase
        /// flag goes straight through to the service.
        /// </summary>
        public async void UpdateOneListItem(OneListItem oneListItem, bool increase)
        {
            try
            {
                await oneListService.OneListUpdateItemAsync(AppData.UserLoggedOn, ListType.Shopping, AppData.UserLoggedOn.Cards[0].Id, oneListItem, AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id, increase);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemAddingItemtoListMessage"));
            }
            finally
            {
                // ShowSavingList is cleared whether or not the update succeeded, but this method
                // never sets it to true.
                ShowSavingList = false;
            }
        }

        /// <summary>
        /// Saves the list that is passed in rather than the current OneList. It returns true on
        /// success and false after the error has been shown, so the caller can decide whether to
        /// keep the new name.
        /// </summary>
        public async Task<bool> ChangeNameOnShoppingList(OneList list)
        {
            try
            {
                await oneListService.OneListSaveAsync(list, false);

                return true;
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelAddingMessage"));

                return false;
            }
        }

        /// <summary>
        /// IsLoading is set before the try, so it is set even if GetItemAsync throws synchronously.
        /// On any failure the error is shown with HandleUiException's default messages and null is
        /// returned.
        /// </summary>
        public async Task<LoyItem> LoadItemById(string itemId)
        {
            IsLoading = true;

            LoyItem item = null;

            try
            {
                item = await itemService.GetItemAsync(itemId);
            }
            catch (Exception e)
            {
                HandleUiException(e);
            }
            finally
            {
                IsLoading = false;
            }

            return item;
        }
    }
}
