/*
 * A view model that searches the product hierarchy for items and adds them to, or updates them on,
 * a wish-type list chosen by ListId. LoadHierarchies caches the hierarchies in the shared AppData
 * once, copies them into a local list, and then runs Search. Search needs that local copy to exist
 * before it runs. Each list change goes through OneListService with the logged-on user's first
 * card and the list whose Id equals listId. Every list change then reruns Search, so the results
 * show the list's current entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;

namespace ScanPayGo.Pages.ShoppingList
{
    class ShoppingListItemSearchModel : BaseModel
    {
        ItemService itemService;
        OneListService oneListService;
        bool isLoading;
        bool isScannerVisible;
        string listId;
        string searchQuery;
        /// <summary>
        /// Holds a mix of OneListItem entries already on the list and HierarchyPoint leaves not yet
        /// on it, which is why the element type is object.
        /// </summary>
        ObservableCollection<object> searchResults;
        /// <summary>
        /// A private copy of AppData.Hierarchies, filled on the first successful LoadHierarchies
        /// and iterated by Search.
        /// </summary>
        List<Hierarchy> hierarchies;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public bool IsScannerVisible
        {
            get { return isScannerVisible; }
            set
            {
                isScannerVisible = value;
                NotifyPropertyChanged("IsScannerVisible");
            }
        }

        public ObservableCollection<object> SearchResults
        {
            get { return searchResults; }
            set
            {
                searchResults = value;
                NotifyPropertyChanged("SearchResults");
            }
        }

        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                searchQuery = value;
                NotifyPropertyChanged("SearchQuery");
            }
        }

        public ShoppingListItemSearchModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());
            searchResults = new ObservableCollection<object>();
            // Assigning through the property raises the SearchResults change notification for the
            // bound view.
            SearchResults = new ObservableCollection<object>();
        }

        /// <summary>
        /// Async void, so callers cannot await it. It fetches from the default web store only when
        /// AppData holds no hierarchies, so later calls reuse the cached set. If the fetch fails,
        /// the error is shown and Search is not run.
        /// </summary>
        public async void LoadHierarchies()
        {
            if (AppData.Hierarchies == null || !AppData.Hierarchies.Any())
            {
                try
                {
                    AppData.Hierarchies = await itemService.GetHierarchiesAsync(ScanPayGoAppData.AppSetup.DefaultWebStore);
                }
                catch (Exception ex)
                {
                    HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelLoadingHiearchyDeletingMessage"));
                }
            }
            if (AppData.Hierarchies != null && AppData.Hierarchies.Any())
            {
                // The copy is taken only once, so later changes to AppData.Hierarchies do not
                // reach this instance.
                if (hierarchies == null)
                {
                    hierarchies = new List<Hierarchy>();
                    AppData.Hierarchies.ForEach(x => hierarchies.Add(x));
                }
                Search();
            }
        }

        /// <summary>
        /// Looks up the scanned barcode in the default web store, then hands the item to the other
        /// overload as a non-manual item.
        /// </summary>
        public async void AddItemToList(string barcode)
        {
            try
            {
                var item = await itemService.GetItemByBarcodeAsync(barcode, ScanPayGoAppData.AppSetup.DefaultWebStore);
                await AddItemToList(item, false);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelAddItemMessage"));
            }
        }

        /// <summary>
        /// Adds a quantity of 1 to the list whose Id matches listId. Search runs even after a
        /// failure, so the view always refreshes.
        /// </summary>
        public async Task AddItemToList(LoyItem item, bool isManualItem)
        {
            try
            {
                await oneListService.OneListAddItemAsync(AppData.UserLoggedOn, ListType.Wish,
                    AppData.UserLoggedOn.Cards[0].Id,
                    item,
                    1,
                    AppData.UserLoggedOn.OneLists.Find(x => x.Id == listId).Id,
                    isManualItem);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelAddItemMessage"));
            }

            Search();
        }

        /// <summary>
        /// Fetches the full item by the hierarchy point's Id first, then adds it as a non-manual
        /// item with a quantity of 1.
        /// </summary>
        public async Task AddItemToList(HierarchyPoint point)
        {
            try
            {
                var item = await itemService.GetItemAsync(point.Id);

                await oneListService.OneListAddItemAsync(AppData.UserLoggedOn, ListType.Wish,
                    AppData.UserLoggedOn.Cards[0].Id,
                    item,
                    1,
                    AppData.UserLoggedOn.OneLists.Find(x => x.Id == listId).Id,
                   false);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelAddItemMessage"));
            }

            Search();
        }

        public string ListId
        {
            get { return listId; }
            set
            {
                listId = value;
                NotifyPropertyChanged("ListId");
            }
        }

        /// <summary>
        /// Collects the matching leaves under every top-level node, removes duplicate Ids, and
        /// sorts by Description. Each leaf already on the list is shown as its list entry instead.
        /// Example: leaves Milk (Id A) and Bread (Id B) with A on the list give Bread as a leaf,
        /// then Milk as a OneListItem.
        /// </summary>
        public void Search()
        {
            IsLoading = true;
            SearchResults.Clear();

            var resultList = new List<HierarchyPoint>();

            // Iterates the local copy, which must already be filled by LoadHierarchies.
            foreach (var hierarchy in hierarchies)
            {
                foreach (var node in hierarchy.Nodes)
                {
                    var matchingLeaves = SearchHierarchyNode(node, searchQuery);
                    if (matchingLeaves != null)
                    {
                        foreach (var leaf in matchingLeaves)
                        {
                            // The same leaf can appear under several nodes or hierarchies. This
                            // linear check keeps the first one, at quadratic cost for large result
                            // sets.
                            if (resultList.FirstOrDefault(x => x.Id == leaf.Id) == null)
                            {
                                resultList.Add(leaf);
                            }
                        }
                    }
                }
            }

            foreach (var item in resultList.OrderBy(x => x.Description))
            {
                // Matches a list entry by ItemId against the leaf's Id, in the list selected by
                // listId.
                var existingListItem = AppData.UserLoggedOn.OneLists.FirstOrDefault(x => x.Id == listId).Items.FirstOrDefault(x => x.ItemId == item.Id);

                if (existingListItem != null)
                {
                    SearchResults.Add(existingListItem);
                }
                else
                {
                    SearchResults.Add(item);
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Walks a node recursively, gathering its own matching leaves and then those of each child
        /// node. A matching leaf gives a one-element list. A leaf that does not match, or a point
        /// of any other type, gives null.
        /// </summary>
        private List<HierarchyLeaf> SearchHierarchyNode(HierarchyPoint point, string query)
        {
            if (point is HierarchyNode)
            {
                var list = new List<HierarchyLeaf>();

                foreach (var leaf in (point as HierarchyNode).Leafs)
                {
                    // A null or empty query matches every leaf. Otherwise the match is a
                    // case-insensitive substring test under the current culture, so "mil" matches
                    // "Milk".
                    if (string.IsNullOrEmpty(query) || leaf.Description.IndexOf(query, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        list.Add(leaf);
                    }
                }

                foreach (var childNode in (point as HierarchyNode).Nodes)
                {
                    list.AddRange(SearchHierarchyNode(childNode, query));
                }

                return list;
            }
            else if (point is HierarchyLeaf)
            {
                if (string.IsNullOrEmpty(query) || point.Description.IndexOf(query, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    return new List<HierarchyLeaf>() { point as HierarchyLeaf };
                }
            }
            return null;
        }

        /// <summary>
        /// Sends the entry to OneListUpdateItemAsync with the final flag false, where
        /// AddOneListItem passes true. The results are refreshed afterwards either way.
        /// </summary>
        public async void DeleteItem(OneListItem oneListItem)
        {
            try
            {
                await oneListService.OneListUpdateItemAsync(AppData.UserLoggedOn, ListType.Wish,
                    AppData.UserLoggedOn.Cards[0].Id,
                    oneListItem,
                    AppData.UserLoggedOn.OneLists.Find(x => x.Id == listId).Id,
                    false);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelDeleteItemMessage"));
            }

            Search();
        }

        /// <summary>
        /// Mirrors DeleteItem but passes true as the final flag and shows the add-item error
        /// message on failure.
        /// </summary>
        public async void AddOneListItem(OneListItem oneListItem)
        {
            try
            {
                await oneListService.OneListUpdateItemAsync(AppData.UserLoggedOn, ListType.Wish,
                    AppData.UserLoggedOn.Cards[0].Id,
                    oneListItem,
                    AppData.UserLoggedOn.OneLists.Find(x => x.Id == listId).Id,
                   true);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListItemSearchModelAddItemMessage"));
            }

            Search();
        }
    }
}
