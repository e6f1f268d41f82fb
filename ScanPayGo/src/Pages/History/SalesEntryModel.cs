/*
 * View model for one past sale: it fetches the sale's lines by id, loads a thumbnail for each
 * line, and copies the lines the user checked into a wish-type shopping list or creates a new
 * list. LoadSalesEntry has to run first, because AddItemToShoppingList reads SalesEntryLines,
 * which stays null until then. The logged-on user in AppData is shared state, and its SalesEntries
 * and OneLists are both read and overwritten here. The public methods are async void, so callers
 * cannot await them, and results reach the view only through property-change notifications, with
 * IsLoading set around the work.
 */
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Base.Image;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Domain.Services.Loyalty.Transactions;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Extensions;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScanPayGo.Pages.History
{
    internal class SalesEntryModel : BaseModel
    {
        private SalesEntry salesEntry;
        private List<SalesEntryLine> salesEntryLines;
        private ItemService itemService;
        private ImageService imageService;
        private OneListService oneListService;
        private TransactionService service;
        /// <summary>
        /// Taken from the cached sales entry that has the requested id, and sent with that id to
        /// the fetch so the server can tell which kind of document it is.
        /// </summary>
        private DocumentIdType transactionIdType;
        private List<OneList> oneLists;
        private bool isLoading;
        private string orderQrCode;

        /// <summary>
        /// Each service is built over its own new repository, so every instance of this model has
        /// its own set.
        /// </summary>
        public SalesEntryModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            service = new TransactionService(new TransactionRepository());
            imageService = new ImageService(new ImageRepository());
            oneListService = new OneListService(new OneListRepository());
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

        public List<SalesEntryLine> SalesEntryLines
        {
            // The field is returned as is, null included, and AddItemToShoppingList calls
            // TrueForAll on it.
            get
            {
                if (salesEntryLines == null)
                    return null;

                return salesEntryLines;
            }

            set
            {
                this.salesEntryLines = value;
                NotifyPropertyChanged(nameof(SalesEntryLines));
            }
        }

        public List<OneList> ShoppingLists
        {
            // Each read builds a new list sorted by Description, and gives null when no lists are
            // loaded or after AddItemToList has cleared them.
            get => oneLists?.OrderBy(x => x.Description).ToList();
            set
            {
                oneLists = value;
                NotifyPropertyChanged(nameof(ShoppingLists));
            }
        }

        public string OrderQrCode
        {
            get => orderQrCode;
            set
            {
                orderQrCode = value;
                NotifyPropertyChanged(nameof(OrderQrCode));
            }
        }

        public async void LoadSalesEntry(string id)
        {
            // This lookup runs before the try block, so only the fetch and the steps after it
            // report errors through HandleUiException.
            transactionIdType = AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == id).IdType;

            IsLoading = true;
            try
            {
                salesEntry = await service.SalesEntryGetByIdAsync(id, transactionIdType);
                // The fetched lines are written back into the cached entry, so the user's stored
                // history now holds them.
                AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == id).Lines = salesEntry.Lines;

                SalesEntryLines = salesEntry.Lines;
                // Not awaited: thumbnails keep arriving one by one after IsLoading has gone back
                // to false.
                LoadImages(salesEntryLines);

                // The QR code's content is the sales entry id.
                OrderQrCode = salesEntry.Id;
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_SalesEntryMessage"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Lines are handled one after another, and a failed fetch leaves that line's Image unset
        /// while the loop goes on. Both dimensions come from the app resource ImageServiceListSize,
        /// so the image asked for is square.
        /// </summary>
        private async void LoadImages(List<SalesEntryLine> salesEntryLines)
        {
            foreach (var line in salesEntryLines)
            {
                try
                {
                    line.Image = await imageService.ImageGetByIdAsync(line.ItemId, new ImageSize((int)Application.Current.Resources["ImageServiceListSize"],
                        (int)Application.Current.Resources["ImageServiceListSize"]));
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        public async void AddItemToShoppingList(string shoppingListId)
        {
            IsLoading = true;
            try
            {
                // When no line is checked, a popup is shown and the method returns, and the
                // finally block still clears IsLoading.
                if (SalesEntryLines.TrueForAll(x => x.IsChecked == false))
                {
                    await PopupNavigation.Instance.PushAsync(
                        new PopUpView(AppResources.ResourceManager.GetString("SalesEntryPage_NoItemsSelected"), AppResources.ResourceManager.GetString("App_Ok")), true);
                    return;
                }

                // For each checked line the item is fetched by ItemId and added with the line's
                // quantity. AddItemToList handles its own errors, so a failed add does not stop
                // the lines after it.
                foreach (var line in SalesEntryLines)
                {
                    if (line.IsChecked == false)
                        continue;

                    var item = await itemService.GetItemAsync(line.ItemId);

                    await AddItemToList(item, shoppingListId, line.Quantity);
                }
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_SalesEntryAddItemToShoppingListMessage"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async void AddShoppingList(string result)
        {
            if (AppData.UserLoggedOn is null)
                return;

            // The duplicate check ignores case by lowering both names, so "Milk" matches "milk".
            // On a match only a popup is shown and nothing is saved.
            if (AppData.UserLoggedOn.OneLists.Exists(x => x.Description.ToLower() == result.ToLower()))
            {
                await PopupNavigation.Instance.PushAsync(
                        new PopUpView(AppResources.ResourceManager.GetString("ShoppingListModel_AlreadyExist"), AppResources.ResourceManager.GetString("App_Ok")), true);
                return;
            }

            var oneList = AppData.UserLoggedOn.CreateOneListWithDescription(result);

            try
            {
                await oneListService.OneListSaveAsync(oneList, true);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelAddingMessage"));
            }

            // Runs whether or not the save succeeded, reloading the lists from the service.
            LoadShoppingList();
        }

        public async void LoadShoppingList()
        {
            if (AppData.UserLoggedOn is null)
                return;

            try
            {
                // Uses the first card's id, and the result replaces the user's OneLists before
                // being filtered to wish lists again for display.
                var oneLists = await oneListService.OneListGetByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id, ListType.Wish, true);
                AppData.UserLoggedOn.OneLists = oneLists;
                ShoppingLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish).ToList();
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelLoadingMessage"));
            }
        }

        private async Task AddItemToList(LoyItem item, string shoppingListId, decimal itemQty)
        {
            try
            {
                // The target id is taken from the list found in the user's OneLists, so
                // shoppingListId must be one of the loaded lists.
                await oneListService.OneListAddItemAsync(AppData.UserLoggedOn,
                   ListType.Wish, AppData.UserLoggedOn.Cards[0].Id, item, itemQty, AppData.UserLoggedOn.OneLists.Find(x => x.Id == shoppingListId).Id);
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_SalesEntryAddItemToShoppingListMessage"));
            }
            finally
            {
                // Set to null after every add, whether it succeeded or failed, which tells the
                // view the lists changed.
                ShoppingLists = null;
            }
        }
    }
}
