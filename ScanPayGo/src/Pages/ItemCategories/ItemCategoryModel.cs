/*
 * Backs the item category page. The constructor starts loading categories, reusing the app-wide
 * AppData list and fetching from ItemService only when that list is missing. Categories, search
 * text, results and selections are exposed through properties that raise change notifications for
 * binding. Search sends the current query to the service and keeps the results only if the query
 * is unchanged when they arrive. IsLoading is raised around both async operations, and errors are
 * shown through HandleUiException with a page-specific message.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ItemCategories
{
    public class ItemCategoryModel : BaseModel
    {
        private readonly ItemService itemService;        
        private bool isLoading;
        private List<ItemCategory> itemCategories;
        private ItemCategory selectedItemCategory;
        private string searchQuery;
        private List<LoyItem> searchResults;
        private LoyItem selectedSearchResult;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }
        public List<ItemCategory> ItemCategories
        {
            get { return itemCategories; }
            set
            {
                itemCategories = value;
                NotifyPropertyChanged(nameof(ItemCategories));
            }
        }

        public ItemCategory SelectedItemCategory
        {
            get { return selectedItemCategory; }
            set
            {
                selectedItemCategory = value;
                NotifyPropertyChanged(nameof(SelectedItemCategory));
            }
        }

        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                searchQuery = value;
                NotifyPropertyChanged(nameof(SearchQuery));
            }
        }

        public List<LoyItem> SearchResults
        {
            get { return searchResults; }
            set
            {
                searchResults = value;
                NotifyPropertyChanged(nameof(SearchResults));
            }
        }

        public LoyItem SelectedSearchResult
        {
            get { return selectedSearchResult; }
            set
            {
                selectedSearchResult = value;
                NotifyPropertyChanged(nameof(SelectedSearchResult));
            }
        }

        public ItemCategoryModel()
        {
            itemService = new ItemService(new LoyItemRepository());            
            // The load is async void and is not awaited, so the constructor returns before it
            // finishes and ItemCategories stays null until the data arrives.
            LoadItemCategories();
        }

        private async void LoadItemCategories()
        {
            IsLoading = true;

            try
            {
                // An empty cached list counts as not loaded, so it is fetched again rather than
                // shown as an empty page.
                if (AppData.ItemCategories == null ||
                    !AppData.ItemCategories.Any())
                {
                    AppData.ItemCategories = await itemService.GetItemCategoriesAsync();
                }

                ItemCategories = AppData.ItemCategories;
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.Error_Title, AppResources.Error_ItemCategoryMessage);
            }
            
            // This runs after the catch, so the loading flag clears on failure as well as on
            // success.
            IsLoading = false;
        }

        public async void Search()
        {
            IsLoading = true;

            // The query is captured before the await so it can be compared against SearchQuery
            // once the results return.
            var query = searchQuery;

            try
            {
                var results = await itemService.GetItemsByItemSearchAsync(query, int.MaxValue, false);

                // This drops stale results: if "a" is searched and SearchQuery becomes "ab" before
                // the "a" results return, they are discarded and SearchResults is left unchanged.
                if(query == searchQuery)
                {
                    SearchResults = results;
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.Error_Title, AppResources.Error_ItemCategorySearchMessage);
            }

            // This is reached after the catch, so the loading flag clears even when the search
            // fails.
            IsLoading = false;
        }
    }
}
