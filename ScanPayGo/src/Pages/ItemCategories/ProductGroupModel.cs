/*
 * View model for a page that browses store items by category and searches them by text.
 * LoadItemCategories fills the app-wide AppData.ItemCategories cache when needed. It then assigns
 * SelectedCategory, whose setter starts LoadProductGroups. That method fetches missing items for
 * each product group and publishes them as titled header lists for grouped display. Search sends
 * the current query and publishes its results only if the query is unchanged when the reply
 * arrives.
 */
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ItemCategories
{
    /// <summary>
    /// A list of items with a Title, so a grouped list can show one section per product group,
    /// headed by the group's description.
    /// </summary>
    public class ProductGroupHeader : List<LoyItem>
    {
        public string Title { get; set; }

        public ProductGroupHeader() : base() { }

        public ProductGroupHeader(IEnumerable<LoyItem> collection) : base(collection) { }
    }

    public class ProductGroupModel : BaseModel
    {
        ItemService itemService;

        #region Properties
        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        List<ItemCategory> itemCategories;
        public List<ItemCategory> ItemCategories
        {
            get => itemCategories;
            set
            {
                itemCategories = value;
                NotifyPropertyChanged(nameof(ItemCategories));
            }
        }

        ItemCategory selectedCategory;
        public ItemCategory SelectedCategory
        {
            get => selectedCategory;
            set
            {
                selectedCategory = value;
                NotifyPropertyChanged(nameof(SelectedCategory));
                // Each assignment starts a new group load that is not awaited; a null category
                // makes the loop throw, which is caught and reported, leaving an empty header
                // list.
                LoadProductGroups();
            }
        }

        List<ProductGroupHeader> productGroupHeaders;
        public List<ProductGroupHeader> ProductGroupHeaders
        {
            get => productGroupHeaders;
            set
            {
                productGroupHeaders = value;
                NotifyPropertyChanged(nameof(ProductGroupHeaders));
            }
        }

        LoyItem selectedItem;
        public LoyItem SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                NotifyPropertyChanged(nameof(SelectedItem));
            }
        }

        string searchQuery;
        public string SearchQuery
        {
            get => searchQuery;
            set
            {
                searchQuery = value;
                NotifyPropertyChanged(nameof(SearchQuery));
            }
        }

        List<LoyItem> searchResults;
        public List<LoyItem> SearchResults
        {
            get => searchResults;
            set
            {
                searchResults = value;
                NotifyPropertyChanged(nameof(SearchResults));
            }
        }

        LoyItem selectedSearchResult;
        public LoyItem SelectedSearchResult
        {
            get => selectedSearchResult;
            set
            {
                selectedSearchResult = value;
                NotifyPropertyChanged(nameof(SelectedSearchResult));
            }
        }
        #endregion Properties

        public ProductGroupModel() : base()
        {
            itemService = new ItemService(new LoyItemRepository());
        }

        /// <summary>
        /// Being async void, callers cannot await this; completion is visible only through
        /// IsLoading, and every exception is caught inside.
        /// </summary>
        public async void LoadItemCategories(ItemCategory selectedItemCategory)
        {
            IsLoading = true;

            try
            {
                // Categories are fetched only when the shared cache is null or empty, so an empty
                // server result is requested again on the next call.
                if (AppData.ItemCategories == null || !AppData.ItemCategories.Any())
                {
                    AppData.ItemCategories = await itemService.GetItemCategoriesAsync();
                }

                ItemCategories = AppData.ItemCategories;
                if (ItemCategories != null && ItemCategories.Any())
                {
                    // The passed category is assigned without checking that it belongs to the
                    // loaded list.
                    SelectedCategory = selectedItemCategory;
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ProductGroupLoadingItemCategoryMessage"), "", null);
            }
            IsLoading = false;
        }

        private async void LoadProductGroups()
        {
            IsLoading = true;

            // Headers are collected locally and published in one assignment after the loop; if a
            // fetch fails, groups finished before it are still published.
            List<ProductGroupHeader> headers = new List<ProductGroupHeader>();
            try
            {
                foreach (var group in selectedCategory.ProductGroups)
                {
                    if (group.Items == null || group.Items.Count == 0)
                    {
                        // A page size of int.MaxValue at offset 0 asks for every item of the group
                        // in one page; storing the result on the group lets later selections of
                        // this category skip the fetch.
                        group.Items = await itemService.GetItemsByPageAsync(int.MaxValue, 0, group.ItemCategoryId, group.Id, string.Empty, false);
                    }
                    headers.Add(new ProductGroupHeader(group.Items) { Title = group.Description });
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ProductGroupLoadingItemCategoryMessage"), "", null);
            }
            ProductGroupHeaders = headers;

            IsLoading = false;
        }

        public async void Search()
        {
            IsLoading = true;

            // The query is captured before the await so the comparison below can detect edits made
            // while the request runs: if "mil" is sent and the user then types "milk", the "mil"
            // results are dropped.
            var queryStringCopy = searchQuery;
            try
            {
                var results = await itemService.GetItemsByItemSearchAsync(queryStringCopy, int.MaxValue, false);
                if (queryStringCopy == searchQuery)
                {
                    SearchResults = results;
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ProductGroupSearchMessage"), "", null);
            }
            // IsLoading is cleared even when results were discarded, and overlapping searches
            // share the flag, so the first one to finish clears it.
            IsLoading = false;
        }
    }
}
