/*
 * View model for browsing an item hierarchy, searching it and adding items to the basket.
 * LoadHierarchies fills the shared AppData.Hierarchies cache once and wraps each hierarchy in a
 * SelectableHierarchy. It settles which hierarchy is selected and puts that hierarchy's top-level
 * nodes into Items. LoadHierarchyNode replaces Items with one node's children, so each call moves
 * the view one level down. Search looks only through what Items currently holds, and it falls back
 * to a barcode lookup when no name matches. AddItemToBasket changes the shared AppData.Basket and
 * then rewrites the stored copy of the basket.
 */
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Base.Setup;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Pages.Home;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace ScanPayGo.Pages.ItemHierarchy
{
    public class ItemHierarchyModel : BaseModel
    {
        /// <summary>
        /// Pairs a Hierarchy with a selection flag, so the page can mark which hierarchy is active;
        /// each setter raises its own change notification.
        /// </summary>
        public class SelectableHierarchy  : Entity
        {
            bool selected;
            public bool Selected
            {
                get { return selected; }
                set
                {
                    selected = value;
                    NotifyPropertyChanged("Selected");
                }
            }

            Hierarchy hierarchy;
            public Hierarchy Hierarchy
            {
                get { return hierarchy; }
                set
                {
                    hierarchy = value;
                    NotifyPropertyChanged("Hierarchy");
                }
            }
        }

        private ItemService itemService;

        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        private ObservableCollection<SelectableHierarchy> hierarchies;
        public ObservableCollection<SelectableHierarchy> Hierarchies
        {
            get { return hierarchies; }
            set
            {
                hierarchies = value;
                NotifyPropertyChanged("Hierarchies");
            }
        }

        private List<HierarchyPoint> items;
        public List<HierarchyPoint> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyPropertyChanged("Items");
            }
        }

        private HierarchyPoint selectedPoint;
        public HierarchyPoint SelectedPoint
        {
            get { return selectedPoint; }
            set
            {
                selectedPoint = value;
                NotifyPropertyChanged("SelectedPoint");
            }
        }

        private string pageTitle;
        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                NotifyPropertyChanged("PageTitle");
            }
        }

        private LoyItem item;
        public LoyItem Item
        {
            get { return item; }
            set
            {
                item = value;
                NotifyPropertyChanged("Item");
            }
        }

        private string searchQuery;
        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                searchQuery = value;
                NotifyPropertyChanged("SearchQuery");
            }
        }

        private ObservableCollection<HierarchyPoint> searchResults;
        public ObservableCollection<HierarchyPoint> SearchResults
        {
            get { return searchResults; }
            set
            {
                searchResults = value;
                NotifyPropertyChanged("SearchResults");
            }
        }

        private HierarchyPoint selectedSearchResult;
        public HierarchyPoint SelectedSearchResult
        {
            get { return selectedSearchResult; }
            set
            {
                selectedSearchResult = value;
                NotifyPropertyChanged("SelectedSearchResult");
            }
        }

        private bool itemHierarchySelectionVisible;
        public bool ItemHierarchySelectionVisible
        {
            get { return itemHierarchySelectionVisible; }
            set
            {
                itemHierarchySelectionVisible = value;
                NotifyPropertyChanged("ItemHierarchySelectionVisible");
            }
        }

        private bool hasMultipleHierarchies;
        public bool HasMultipleHierarchies
        {
            get { return hasMultipleHierarchies; }
            set
            {
                hasMultipleHierarchies = value;
                NotifyPropertyChanged("HasMultipleHierarchies");
            }
        }

        private string selectedItemHierarchy;
        public string SelectedItemHierarchy
        {
            get { return selectedItemHierarchy; }
            set
            {
                selectedItemHierarchy = value;
                NotifyPropertyChanged("SelectedItemHierarchy");
            }
        }

        public ItemHierarchyModel()
        {
            itemService = new ItemService(new LoyItemRepository());
        }

        /// <summary>
        /// Being async void, callers cannot await this method, and Items is only set after the
        /// fetch has finished. A failed fetch is reported through HandleUiException, and the method
        /// then stops at the second emptiness check.
        /// </summary>
        public async void LoadHierarchies(string storeId)
        {
            // Once the shared cache holds any hierarchy, the service is not called again, so a
            // different storeId passed later has no effect.
            if (AppData.Hierarchies == null || !AppData.Hierarchies.Any())
            {
                try
                {
                    AppData.Hierarchies = await itemService.GetHierarchiesAsync(storeId);
                }
                catch (Exception ex)
                {
                    HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_ItemHierarchyMessage);
                }
            }

            // When nothing was fetched, Items and the selection are left as they were.
            if (AppData.Hierarchies == null || !AppData.Hierarchies.Any())
            {
                return;
            }

            // The wrappers are built only once per model instance, so a user's Selected flags
            // survive repeated calls.
            if (Hierarchies == null)
            {
                Hierarchies = new ObservableCollection<SelectableHierarchy>();
                AppData.Hierarchies.ForEach(x =>
                {
                    Hierarchies.Add(new SelectableHierarchy
                    {
                        Hierarchy = x,
                        Selected = false
                    });
                });
            }

            Hierarchy hierarchy = null;

            // With a single hierarchy there is nothing to choose, so HasMultipleHierarchies and
            // SelectedItemHierarchy are left untouched.
            if (Hierarchies.Count == 1)
            {
                Hierarchies.First().Selected = true;
                hierarchy = Hierarchies.First().Hierarchy;
            }
            else
            {
                // For example, with three hierarchies and none marked, the first is selected and
                // its Description is shown in SelectedItemHierarchy.
                if (!Hierarchies.Any(x => x.Selected))
                {
                    Hierarchies.First().Selected = true;
                }

                // If several wrappers are flagged, the first flagged one wins.
                string selectedHierarchyId = Hierarchies.First(x => x.Selected).Hierarchy.Id;

                // First throws if no cached hierarchy has this Id.
                hierarchy = AppData.Hierarchies.First(x => x.Id == selectedHierarchyId);

                HasMultipleHierarchies = true;
                SelectedItemHierarchy = hierarchy.Description;
            }

            // The top-level nodes are copied into a new list in their cached order, unsorted,
            // unlike LoadHierarchyNode. Assigning a new List is what raises the Items
            // notification.
            List<HierarchyPoint> newPoints = new List<HierarchyPoint>();
            newPoints.AddRange(hierarchy.Nodes);
            Items = newPoints;
        }

        /// <summary>
        /// Item is set before the basket changes, so the page can show what was just added. The
        /// item goes into the shared basket immediately, and qty defaults to one.
        /// </summary>
        public void AddItemToBasket(LoyItem item, decimal qty = 1)
        {
            Item = item;
            AppData.Basket.AddItem(new MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneListItem(item, qty, false, false), true);

            try
            {
                // SaveBasket is not awaited, so this method returns before the basket is written.
                SaveBasket();
            }
            catch (Exception ex)
            {
                HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_HomeModelAddItemToBasketMessage);
            }
        }

        /// <summary>
        /// The stored basket is deleted first, then the current one is saved, each step with its
        /// own context, so the saved copy replaces the old one rather than adding to it. Any
        /// failure in either step is swallowed.
        /// </summary>
        private async void SaveBasket()
        {
            try
            {
                using (var context = new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext())
                {
                    await context.DeleteBasket();
                }
                using (var context = new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext())
                {
                    await context.SaveBasket(AppData.Basket);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// IsLoading stays true until the fetch ends, whether it succeeds or fails. The return
        /// value is the item field, so after a failure the caller gets the previously loaded item,
        /// or null if there was none.
        /// </summary>
        public async Task<LoyItem> LoadItemById(string itemId)
        {
            IsLoading = true;
            try
            {
                Item = await itemService.GetItemAsync(itemId);
            }
            catch (Exception ex)
            {
                HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_ItemHierarchyMessage);
            }
            finally
            {
                IsLoading = false;
            }

            return item;
        }

        /// <summary>
        /// Leaves and child nodes are merged and then sorted together by Description, so they
        /// interleave, and the node's Description becomes the page title.
        /// </summary>
        public void LoadHierarchyNode(HierarchyNode node)
        {
            List<HierarchyPoint> newPoints = new List<HierarchyPoint>();
            newPoints.AddRange(node.Leafs);
            newPoints.AddRange(node.Nodes);

            PageTitle = node.Description;

            Items = newPoints.OrderBy(x => x.Description).ToList();
        }

        /// <summary>
        /// The text searched is the SearchQuery field; storeId is needed only for the barcode
        /// fallback. Returns true only when the barcode lookup found an item. Name matches, no
        /// matches and errors all return false.
        /// </summary>
        public async Task<bool> Search(string storeId)
        {
            IsLoading = true;
            List<HierarchyPoint> results = new List<HierarchyPoint>();

            foreach (var item in Items)
            {
                var leafs = SearchHierarchyNode(item, searchQuery);
                if(leafs != null)
                {
                    foreach (var leaf in leafs)
                    {
                        // A leaf reachable through more than one top-level entry is added once,
                        // matched by Id.
                        if(results.FirstOrDefault(x => x.Id == leaf.Id) == null) {
                            results.Add(leaf);
                        }
                    }
                }
            }

            //Search for item with barcode
            if (results.Count == 0 && !string.IsNullOrEmpty(storeId))
            {
                try
                {
                    // The same query text is tried as a barcode.
                    var item = await itemService.GetItemByBarcodeAsync(searchQuery, storeId);
                    if(item != null)
                    {
                        var newResults = new ObservableCollection<HierarchyPoint>();
                        // The found item is wrapped as an Item-type leaf, with ItemNo set to the
                        // item Id, so it appears in SearchResults like a name match. ImageId and
                        // VariantCode are null when the item has no default image or selected
                        // variant.
                        newResults.Add(new HierarchyLeaf
                        {
                            Id = item.Id,
                            Description = item.Description,
                            ImageId = item.DefaultImage?.Id,
                            ItemNo = item.Id,
                            Type = HierarchyLeafType.Item,
                            VariantCode = item.SelectedVariant?.Id
                        });
                        SearchResults = newResults;
                        IsLoading = false;
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    // After an error, execution falls through and SearchResults is cleared.
                    HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_Barcode, Strings.AppResources.App_Ok);
                }
                // Neither a name nor the barcode matched: the previous results go.
                SearchResults = new ObservableCollection<HierarchyPoint>();
            }
            else
            {
                // Name matches are sorted by Description.
                SearchResults = new ObservableCollection<HierarchyPoint>(results.OrderBy(x => x.Description));
            }

            IsLoading = false;
            return false;
        }

        /// <summary>
        /// For a node, returns the matching leaves directly under it plus those found by recursing
        /// into its child nodes; it returns an empty list when nothing matches. For a leaf, returns
        /// a one-element list when it matches. A non-matching leaf, or any other kind of point,
        /// gives null.
        /// </summary>
        List<HierarchyLeaf> SearchHierarchyNode(HierarchyPoint point, string query)
        {
            if(point is HierarchyNode node)
            {
                var hierarchyLeafs = new List<HierarchyLeaf>();
                foreach (var leaf in node.Leafs)
                {
                    // The match is a case-insensitive "contains" under the current culture, so
                    // "milk" matches "Whole Milk". An empty query matches every leaf, because
                    // IndexOf returns the start index for an empty string, and a null query
                    // throws.
                    if (leaf.Description.IndexOf(query, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        hierarchyLeafs.Add(leaf);
                    }
                }

                foreach (var childNode in node.Nodes)
                {
                    hierarchyLeafs.AddRange(SearchHierarchyNode(childNode, query));
                }

                return hierarchyLeafs;
            }
            else if(point is HierarchyLeaf leaf)
            {
                if (leaf.Description.IndexOf(query, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    return new List<HierarchyLeaf>
                    {
                        leaf
                    };
                }
            }

            return null;
        }
    }
}
