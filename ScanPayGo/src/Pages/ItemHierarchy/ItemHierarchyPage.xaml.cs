/*
 * Lets a shopper browse an item hierarchy one level per page, search for items, and then either
 * open a separate item detail page or, when a store number is set, lay an add-to-basket view over
 * this page's ContentGrid. Each constructor loads hierarchies or a single node into the
 * ItemHierarchyModel held as BindingContext. Choosing a node pushes a new page one level deeper,
 * passing on level and storeNumber. Overlay views are added as the last child of ContentGrid, and
 * their handlers find them again through Children.Last(). After an item is added to the basket,
 * the pages of the earlier levels are removed from the navigation stack, counted by level.
 */
using System;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Pages.ItemDetail;
using ScanPayGo.Pages.ScanPayGoScanner;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;

namespace ScanPayGo.Pages.ItemHierarchy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemHierarchyPage : ContentPage
    {
        private bool searchItem;
        /// <summary>
        /// When non-empty, item selections open overlays on this page instead of pushing
        /// ItemDetailPage; it is also the store used for loading and searching.
        /// </summary>
        private string storeNumber;
        /// <summary>
        /// Depth of this page in the hierarchy, with the root at 1; it sets how many pages below
        /// this one are removed after adding to the basket.
        /// </summary>
        private int level;

        /// <summary>
        /// storeNumber stays null here, so leaves and search results open ItemDetailPage in
        /// AddToShoppingList mode.
        /// </summary>
        public ItemHierarchyPage()
        {
            InitializeComponent();
            level = 1;
            ((ItemHierarchyModel) BindingContext).LoadHierarchies(ScanPayGoAppData.AppSetup.DefaultWebStore);
        }

        public ItemHierarchyPage(string storeNumber)
        {
            InitializeComponent();
            this.storeNumber = storeNumber;
            level = 1;
            // Clears the shared AppData.Hierarchies before loading for this store.
            AppData.Hierarchies = null;
            ((ItemHierarchyModel) BindingContext).LoadHierarchies(storeNumber);
        }

        /// <summary>
        /// level keeps its default of 0 here, so the page-removal loops after adding to the basket
        /// do nothing.
        /// </summary>
        public ItemHierarchyPage(HierarchyNode node)
        {
            InitializeComponent();
            ((ItemHierarchyModel) BindingContext).LoadHierarchyNode(node);
        }

        /// <summary>
        /// The default "" is treated the same as null by the IsNullOrEmpty checks below.
        /// </summary>
        public ItemHierarchyPage(HierarchyNode node, int level, string storeNumber = "")
        {
            InitializeComponent();
            this.level = level;
            this.storeNumber = storeNumber;
            ((ItemHierarchyModel) BindingContext).LoadHierarchyNode(node);
        }

        private async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedPoint is read and then cleared below, so a null value means there is no
            // pending selection and nothing is done.
            if (((ItemHierarchyModel) BindingContext).SelectedPoint == null)
            {
                return;
            }

            var selection = ((ItemHierarchyModel) BindingContext).SelectedPoint;
            ((ItemHierarchyModel) BindingContext).SelectedPoint = null;

            if (selection is HierarchyNode)
            {
                // The child page receives level + 1; for example, a tap on a level-2 page creates
                // a level-3 page with the same storeNumber.
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemHierarchy,
                    new object[] {selection as HierarchyNode, level + 1, storeNumber}));
            }
            else if (selection is HierarchyLeaf)
            {
                // With a store, the leaf is shown as an overlay for adding to the basket; without
                // one, it opens as a detail page for the shopping list.
                if (!string.IsNullOrEmpty(storeNumber))
                {
                    LoadItemDetailScreen(selection.Id);
                }
                else
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage,
                        new object[]
                        {
                            ItemDetailPage.ItemDetailIdentifierType.ItemId, selection.Id,
                            ItemDetailPage.ItemDetailMode.AddToShoppingList
                        }));
                }
            }
        }

        private void ItemDetailOnOnCancelItemPressed(object sender, EventArgs e)
        {
            // Relies on the overlay being the last child that LoadItemDetailScreen added to the
            // grid.
            var itemDetailView = ContentGrid.Children.Last() as ScanPayGoScannerItemDetailView;

            if (itemDetailView != null)
            {
                // Detaches this page's handlers before the view is dropped from the grid.
                itemDetailView.OnAddItemToBasketPressed -= ItemDetailOnOnAddItemToBasketPressed;
                itemDetailView.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                ContentGrid.Children.Remove(itemDetailView);
            }

            // Shows the navigation bar again, which LoadItemDetailScreen hid.
            NavigationPage.SetHasNavigationBar(this, true);
        }

        private async void ItemDetailOnOnAddItemToBasketPressed(object sender, decimal qty)
        {
            PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
            ((ItemHierarchyModel) BindingContext).AddItemToBasket(((ItemHierarchyModel) BindingContext).Item, qty);

            var itemDetailView = ContentGrid.Children.Last() as ScanPayGoScannerItemDetailView;

            if (itemDetailView != null)
            {
                itemDetailView.OnAddItemToBasketPressed -= ItemDetailOnOnAddItemToBasketPressed;
                itemDetailView.OnCancelItemPressed -= ItemDetailOnOnCancelItemPressed;
                ContentGrid.Children.Remove(itemDetailView);
            }

            NavigationPage.SetHasNavigationBar(this, true);
            // Each pass removes the page just below this one; for example, at level 3 two pages
            // are removed, leaving this page directly above whatever came before the level-1 page.
            for (int i = 1; i < level; i++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }

            // Pops this page as well, so the user returns to the page beneath the removed
            // hierarchy pages.
            await Navigation.PopAsync();
        }

        private async void SearchResultsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the hierarchy handler, SelectedSearchResult is not cleared here.
            var selection = ((ItemHierarchyModel)BindingContext).SelectedSearchResult;
            if (selection == null)
                return;
            if (!string.IsNullOrEmpty(storeNumber))
            {
                LoadItemDetailScreen(selection.Id, true);
            }
            else
            {
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage,
                    new object[] { ItemDetailPage.ItemDetailIdentifierType.ItemId, selection.Id, ItemDetailPage.ItemDetailMode.AddToShoppingList }));
            }
        }

        /// <summary>
        /// Loads the item by id, then overlays a WeightItemView for scale items or a
        /// ScanPayGoScannerItemDetailView for others, each spanning three grid rows, and hides the
        /// navigation bar while the overlay is open.
        /// </summary>
        public async void LoadItemDetailScreen(string itemId, bool searchItem = false)
        {
            this.searchItem = searchItem;
            var item = await ((ItemHierarchyModel)BindingContext).LoadItemById(itemId);

            if (item.ScaleItem)
            {
                // The grid is changed through the dispatcher on the main thread because this runs
                // after an await.
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    var weightView = new WeightItemView(item);
                    weightView.OnOkPressed += WeightViewOnOnOkPressed;
                    weightView.OnCancelPressed += WeightViewOnOnCancelPressed;
                    weightView.SetValue(Grid.RowSpanProperty, 3);
                    ContentGrid.Children.Add(weightView);
                });
            }
            else
            {
                Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    var itemDetailView = new ScanPayGoScannerItemDetailView(item);
                    itemDetailView.OnAddItemToBasketPressed += ItemDetailOnOnAddItemToBasketPressed;
                    itemDetailView.OnCancelItemPressed += ItemDetailOnOnCancelItemPressed;
                    itemDetailView.SetValue(Grid.RowSpanProperty, 3);
                    ContentGrid.Children.Add(itemDetailView);
                });
            }
            // Runs straight after the overlay is scheduled, not inside the dispatched action.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Closes the weight overlay without adding anything and shows the navigation bar again.
        /// </summary>
        private void WeightViewOnOnCancelPressed(object sender, EventArgs e)
        {
            var weightView = ContentGrid.Children.Last() as WeightItemView;

            if (weightView != null)
            {
                weightView.OnOkPressed -= WeightViewOnOnOkPressed;
                weightView.OnCancelPressed -= WeightViewOnOnCancelPressed;
                ContentGrid.Children.Remove(weightView);
            }

            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// The entered weight is passed as the quantity to AddItemToBasket.
        /// </summary>
        private void WeightViewOnOnOkPressed(object sender, WeightEventArgs e)
        {
            PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);

            ((ItemHierarchyModel)BindingContext).AddItemToBasket(((ItemHierarchyModel)BindingContext).Item, e.Weight);

            var weightView = ContentGrid.Children.Last() as WeightItemView;

            if (weightView != null)
            {
                weightView.OnOkPressed -= WeightViewOnOnOkPressed;
                weightView.OnCancelPressed -= WeightViewOnOnCancelPressed;
                ContentGrid.Children.Remove(weightView);
            }

            NavigationPage.SetHasNavigationBar(this, true);
            // Same removal as in the non-scale path; at level 1 or 0 no page is removed.
            for (int i = 1; i < level; i++)
            {
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            }
        }

        /// <summary>
        /// Runs Search("") when text was deleted or when the query is longer than 2 characters. For
        /// example, "abc" to "ab" triggers it, but typing "ab" does not. A null OldTextValue makes
        /// the first comparison false.
        /// </summary>
        private async void InputView_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Length < e.OldTextValue?.Length || ((ItemHierarchyModel)BindingContext).SearchQuery.Length > 2)
            {
                await ((ItemHierarchyModel)BindingContext).Search("");
            }
        }

        private async void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            // Falls back to the app's default web store when this page has no store number.
            string storeId = storeNumber;
            if (string.IsNullOrEmpty(storeId))
            {
                storeId = ScanPayGoAppData.AppSetup.DefaultWebStore;
            }

            // When Search reports success, only the first result is used.
            if (await ((ItemHierarchyModel)BindingContext).Search(storeId))
            {
                var results = ((ItemHierarchyModel)BindingContext).SearchResults;
                if (!string.IsNullOrEmpty(storeNumber))
                {
                    LoadItemDetailScreen(results[0].Id,true);
                }
                else
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.ItemDetailPage,
                        new object[] { ItemDetailPage.ItemDetailIdentifierType.ItemId, results[0].Id, ItemDetailPage.ItemDetailMode.AddToShoppingList }));
                }
            }
        }

        /// <summary>
        /// Shows or hides the hierarchy selection panel.
        /// </summary>
        private void ToggleItemHierarchySelection(object sender, EventArgs e)
        {
            ((ItemHierarchyModel)BindingContext).ItemHierarchySelectionVisible =
                !((ItemHierarchyModel) BindingContext).ItemHierarchySelectionVisible;
        }

        /// <summary>
        /// Hides the panel, clears every hierarchy's Selected flag, marks the first chosen entry,
        /// and reloads hierarchies for the current store.
        /// </summary>
        private void SelectFilters(object sender, SelectionChangedEventArgs e)
        {
            ((ItemHierarchyModel)BindingContext).ItemHierarchySelectionVisible = false;

            foreach (var item in ((ItemHierarchyModel) BindingContext).Hierarchies)
            {
                item.Selected = false;
            }

            (e.CurrentSelection.FirstOrDefault() as ItemHierarchyModel.SelectableHierarchy).Selected = true;

            if (string.IsNullOrEmpty(storeNumber))
            {
                ((ItemHierarchyModel)BindingContext).LoadHierarchies(ScanPayGoAppData.AppSetup.DefaultWebStore);
            }
            else
            {
                ((ItemHierarchyModel)BindingContext).LoadHierarchies(storeNumber);
            }
        }

        /// <summary>
        /// CheckedChanged fires for both checking and unchecking; only a radio whose hierarchy is
        /// now Selected causes a reload.
        /// </summary>
        private void RadioButton_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ((ItemHierarchyModel)BindingContext).ItemHierarchySelectionVisible = false;

            var radio = sender as RadioButton;
            var selectedHierarchy = radio.BindingContext as ItemHierarchyModel.SelectableHierarchy;
            if (selectedHierarchy != null && selectedHierarchy.Selected)
            {
                foreach (var item in ((ItemHierarchyModel) BindingContext).Hierarchies)
                {
                    // Matches by Id so that the chosen hierarchy keeps its flag while all others
                    // are cleared.
                    if (selectedHierarchy.Id != item.Id)
                    {
                        item.Selected = false;
                    }
                }

                if (string.IsNullOrEmpty(storeNumber))
                {
                    ((ItemHierarchyModel)BindingContext).LoadHierarchies(ScanPayGoAppData.AppSetup.DefaultWebStore);
                }
                else
                {
                    ((ItemHierarchyModel)BindingContext).LoadHierarchies(storeNumber);
                }
            }
        }
    }
}
