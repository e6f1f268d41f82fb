/*
 * Shows one sales entry of the logged-on user, found by id in AppData.UserLoggedOn.SalesEntries,
 * and lets the user check its lines and add items to wish-type shopping lists. The constructor
 * sets the title and cell templates, then asks the bound SalesEntryModel to load the entry.
 * Toolbar and tap handlers flip IsChecked on that same entry's lines and keep the toolbar text in
 * step. A shopping-list panel sits in the lower half of the page; it is filled by
 * OpenShoppingListClicked and cleared by a tap or by dragging it down more than 60 units, after
 * which it snaps back.
 */
using ScanPayGo.Utils;
using System;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using System.Linq;

namespace ScanPayGo.Pages.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesEntryPage : ContentPage
    {
        string saleEntryID;

        public SalesEntryPage(string salesEntryID)
        {
            saleEntryID = salesEntryID;
            // The title is the entry's registration date, looked up by the same id that the model
            // later loads.
            Title = AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == salesEntryID).DocumentRegTime.ToShortDateString();
            InitializeComponent();
            // The templates go on after InitializeComponent, since the named views only exist once
            // the XAML has loaded.
            SalesEntryDetailView.ItemTemplate = new DataTemplate(CreateSalesEntryCell);
            ShoppingListsView.ItemTemplate = CreateShoppingListTemplate();

            ((SalesEntryModel)BindingContext).LoadSalesEntry(salesEntryID);
        }

        private void OpenShoppingListClicked(object sender, EventArgs e)
        {
            (BindingContext as SalesEntryModel).ShoppingLists = AppData.UserLoggedOn.OneLists.Where(x => x.ListType == ListType.Wish).ToList();
        }
        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // When every line is already checked, the button clears them all. Otherwise it checks
            // all of them, so 2 of 3 checked gives 3 checked.
            if (AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines.TrueForAll(x => x.IsChecked == true))
            {
                foreach (var line in AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines)
                {
                    line.IsChecked = false;
                }
                // The toolbar text names the action the next click will take.
                TextInToolbar.Text = Strings.AppResources.SaleEntryPage_ToolbarTextSelectAll;
                return;
            }
            foreach (var line in AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines)
            {
                line.IsChecked = true;
            }
            TextInToolbar.Text = Strings.AppResources.SaleEntryPage_ToolbarTextDeSelectAll;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ResetShoppingListPanel();
        }
        private void ResetShoppingListPanel()
        {
            // The layout is based on the page's Bounds. The panel takes the lower half and the
            // close view the upper half. The 48-high handle sits on the panel's top edge,
            // two-thirds wide and centred: a width of 600 gives x 100 and width 400.
            AbsoluteLayout.SetLayoutBounds(SalesEntryView, new Rectangle(0, Bounds.Height / 2, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(SalesEntryCloseView, new Rectangle(0, 0, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(SalesEntryGestureView, new Rectangle(Bounds.Width / 6, Bounds.Height / 2, Bounds.Width * 2 / 3, 48));
        }
        void ListView_OnItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var shoppingList = e.Item as OneList;
            ((SalesEntryModel)BindingContext).AddItemToShoppingList(shoppingList.Id);
        }

        void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                // The detail list stays disabled for the length of the drag.
                SalesEntryDetailView.IsEnabled = false;
            }
            if (e.StatusType == GestureStatus.Running)
            {
                // Only downward drags move the panel; upward movement leaves it in place.
                if (e.TotalY >= 0)
                {
                    AbsoluteLayout.SetLayoutBounds(SalesEntryView, new Rectangle(0, Bounds.Height / 2 + e.TotalY, Bounds.Width, Bounds.Height / 2));
                }
            }
            if (e.StatusType == GestureStatus.Completed)
            {
                SalesEntryDetailView.IsEnabled = true;


                // This measures how far the panel is below its resting top. With a height of 800
                // the rest is 400, so 470 (70) clears the lists and 450 (50) keeps them.
                if (SalesEntryView.Bounds.Y - Bounds.Height / 2 > 60)
                {
                    ((SalesEntryModel)BindingContext).ShoppingLists = null;
                }

                // The panel always returns to its resting spot, whether or not the lists were
                // cleared.
                AbsoluteLayout.SetLayoutBounds(SalesEntryView, new Rectangle(0, Bounds.Height / 2, Bounds.Width, Bounds.Height / 2));
            }
        }

        void TapGestureRecognizer_OnTapped(System.Object sender, EventArgs e)
        {
            ((SalesEntryModel)BindingContext).ShoppingLists = null;
        }

        async void CreateShoppingList(object sender, EventArgs e)
        {
            if (AppData.UserLoggedOn == null)
                return;

            string input = await DisplayPromptAsync(Strings.AppResources.LoadShoppingList_AddShoppingList,
                                       "",
                                       Strings.AppResources.App_Ok,
                                       Strings.AppResources.App_Cancel);
            // A cancelled prompt or a blank name adds nothing.
            if (!String.IsNullOrEmpty(input))
            {
                ((SalesEntryModel)BindingContext).AddShoppingList(input);
            }
        }

        void ListTapped(object sender, EventArgs e)
        {
            // The tapped list's id arrives as the gesture's Parameter.
            String listId = ((TappedEventArgs)e).Parameter.ToString();

            ((SalesEntryModel)BindingContext).AddItemToShoppingList(listId);
        }
        void ItemTapped(object sender, EventArgs e)
        {
            // This serves both ListView item taps and gesture taps, which carry the line id as
            // Parameter.
            String lineId = e is ItemTappedEventArgs itemTapped ? ((SalesEntryLine)itemTapped.Item).Id : ((TappedEventArgs)e).Parameter.ToString();

            var line = AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines.Find(x => x.Id == lineId);
            // This toggles the line. Unchecking resets the text to select-all, but checking leaves
            // the text as it is, even when every line is now checked.
            if (line.IsChecked)
            {
                AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines.Find(x => x.Id == lineId).IsChecked = false;
                TextInToolbar.Text = Strings.AppResources.SaleEntryPage_ToolbarTextSelectAll;
                return;
            }
            AppData.UserLoggedOn.SalesEntries.Find(x => x.Id == saleEntryID).Lines.Find(x => x.Id == lineId).IsChecked = true;
        }
    }
}
