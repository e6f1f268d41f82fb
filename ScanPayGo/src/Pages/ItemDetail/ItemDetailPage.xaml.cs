/*
 * Code-behind for a Xamarin.Forms page that shows one loyalty item. Its state lives in an
 * ItemDetailModel held in BindingContext, which every handler casts and delegates to. The
 * constructors either load the item by barcode or item id, or take a ready item, and then apply
 * the mode. Each time the page appears it clears ListUpdated, hides the add-to-list option for
 * guests, and resets the shopping-list panel and the confirmation banner. The panel closes on a
 * tap above it or a downward drag of more than 60 units, and choosing a list adds the item and
 * briefly slides the banner into view.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ItemDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Selects how the identifier passed to the constructor is read.
        /// </summary>
        public enum ItemDetailIdentifierType
        {
            ItemId,
            Barcode
        }

        /// <summary>
        /// Flags enum, so one mode can show both the add-to-list and the add-to-basket button.
        /// </summary>
        [Flags]
        public enum ItemDetailMode
        {
            /// <summary>
            /// The flags are bits 1 and 2, so a value of 3 shows both buttons.
            /// </summary>
            AddToShoppingList = 1 << 0,
            AddToBasket = 1 << 1
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ItemDetailModel).ListUpdated = false;
            if (AppData.UserLoggedOn == null)
            {
                (BindingContext as ItemDetailModel).AddToShoppingListVisible = false;
            }
            // The panel geometry is derived from the page's current Bounds, so it is reset on
            // every appearance.
            ResetShoppingListPanel();
            ResetUpdatingShoppingListBanner();
        }

        public ItemDetailPage(ItemDetailIdentifierType identifierType, string id, ItemDetailMode mode)
        {
            // This must run first, because the model is read from BindingContext straight after
            // it.
            InitializeComponent();

            // Any value other than Barcode, including an undefined one, loads by item id.
            if (identifierType == ItemDetailIdentifierType.Barcode)
            {
                (BindingContext as ItemDetailModel).LoadItemByBarcode(id);
            }
            else
            {
                (BindingContext as ItemDetailModel).LoadItemByItemId(id);
            }
            (BindingContext as ItemDetailModel).SetMode(mode);
        }

        public ItemDetailPage(LoyItem item, ItemDetailMode mode)
        {
            InitializeComponent();
            (BindingContext as ItemDetailModel).Item = item;
            (BindingContext as ItemDetailModel).SetMode(mode);
        }


        private void ResetShoppingListPanel()
        {
            // On a 400×800 page, ItemView fills y 400–800 and ItemCloseView covers the top 400.
            // The 48-high handle starts at x≈57.1 and is about 228.6 wide (400*2/3.5).
            AbsoluteLayout.SetLayoutBounds(ItemView, new Rectangle(0, Bounds.Height / 2, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(ItemCloseView, new Rectangle(0, 0, Bounds.Width, Bounds.Height / 2));
            AbsoluteLayout.SetLayoutBounds(ItemGestureView, new Rectangle(Bounds.Width / 7, Bounds.Height / 2, Bounds.Width * 2 / 3.5, 48));
        }

        private void ResetUpdatingShoppingListBanner()
        {
            ItemAddedToShoppingListPopUp.IsVisible = false;
            // The banner is parked just below the bottom edge so the animation can rise from
            // there. This call is not awaited.
            ItemAddedToShoppingListPopUp.TranslateTo(0, Bounds.Height);
        }

        private async void AnimateUpdatingShoppingListBanner()
        {
            ItemAddedToShoppingListPopUp.IsVisible = true;
            // The banner rises until its bottom meets the page bottom over 200 ms, stays for 1.5
            // s, then drops back and is hidden.
            await ItemAddedToShoppingListPopUp.TranslateTo(0, Bounds.Height - ItemAddedToShoppingListPopUp.Bounds.Height, 200);
            await Task.Delay(1500);
            await ItemAddedToShoppingListPopUp.TranslateTo(0, Bounds.Height, 200);
            ItemAddedToShoppingListPopUp.IsVisible = false;
        }

        private void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                // Disabling the detail view keeps touches from reaching it during the drag.
                ItemDetailView.IsEnabled = false;
            }
            if (e.StatusType == GestureStatus.Running)
            {
                // Only downward drags move the panel, so it never rises above half height.
                if (e.TotalY >= 0)
                {
                    AbsoluteLayout.SetLayoutBounds(ItemView, new Rectangle(0, Bounds.Height / 2 + e.TotalY, Bounds.Width, Bounds.Height / 2));
                }
            }
            if (e.StatusType == GestureStatus.Completed)
            {
                ItemDetailView.IsEnabled = true;
                // On an 800-high page, a drag ending at Y=480 gives 480-400=80, which is over 60
                // and closes the lists. Either way the panel snaps back to half height.
                if (ItemView.Bounds.Y - Bounds.Height / 2 > 60)
                {
                    (BindingContext as ItemDetailModel).ShoppingLists = null;
                }
                AbsoluteLayout.SetLayoutBounds(ItemView, new Rectangle(0, Bounds.Height / 2, Bounds.Width, Bounds.Height / 2));
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            (BindingContext as ItemDetailModel).ShoppingLists = null;
        }

        private async void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            OneList item = e.Item as OneList;
            (BindingContext as ItemDetailModel).AddItemToShoppingList(item.Id);
            // The banner starts right after the add call, and its animation is not awaited.
            AnimateUpdatingShoppingListBanner();
        }

        private async void CreateShoppingList(object sender, EventArgs e)
        {
            // Guests get no prompt.
            if (AppData.UserLoggedOn != null)
            {
                string name = await DisplayPromptAsync(AppResources.ResourceManager.GetString("LoadShoppingList_AddShoppingList"),
                                                       "", 
                                                        AppResources.ResourceManager.GetString("App_Ok"), 
                                                        AppResources.ResourceManager.GetString("App_Cancel"),
                                                        null, -1, null, "");
                // A cancelled or blank prompt creates no list.
                if (!string.IsNullOrEmpty(name))
                (BindingContext as ItemDetailModel).AddShoppingList(name);
            }
        }

        private void TapToAddQtyOnItem(object sender, EventArgs e)
        {
            (BindingContext as ItemDetailModel).ItemQty++;
        }

        private void TapRemoveQtyFromItem(object sender, EventArgs e)
        {
            // The quantity will not go below 1 through this button.
            if ((BindingContext as ItemDetailModel).ItemQty == 1)
                return;
            (BindingContext as ItemDetailModel).ItemQty--;
        }
    }
}
