/*
 * Shows a scanned item either for adding to the basket or as a line already in the basket, working
 * through a ScanPayGoScannerItemDetailModel held in BindingContext. Each constructor fixes the
 * mode, and OpenItemInfoView branches on that mode. The quantity buttons change ItemQty and push
 * it to the model. The host listens to OnCancelItemPressed to close the view and to
 * OnAddItemToBasketPressed to add the chosen quantity. Every member reads the model by casting
 * BindingContext, so it must hold that model type once InitializeComponent has run.
 */
using System;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ScanPayGoScanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPayGoScannerItemDetailView : ContentView
    {
        public event EventHandler OnCancelItemPressed;
        /// <summary>
        /// Carries the model's current ItemQty as a decimal when the add button is tapped.
        /// </summary>
        public event EventHandler<decimal> OnAddItemToBasketPressed;

        public enum ScanPayGoScannerItemDetailViewMode
        {
            AddToBasket,
            ItemDetail
        }

        private readonly ScanPayGoScannerItemDetailViewMode mode;

        /// <summary>
        /// Add mode: a non-empty Price makes the starting quantity the item's GrossWeight,
        /// otherwise it starts at 1; the detail panel starts hidden.
        /// </summary>
        public ScanPayGoScannerItemDetailView(LoyItem item)
        {
            mode = ScanPayGoScannerItemDetailViewMode.AddToBasket;
            InitializeComponent();

            (BindingContext as ScanPayGoScannerItemDetailModel).Item = item;

            if (!string.IsNullOrEmpty(item.Price))
            {
                (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty = item.GrossWeight;
            }
            else
            {
                (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty = 1;
            }

            // With no Details text there is nothing to show, so the info button is hidden.
            if (String.IsNullOrEmpty(item.Details))
            {
                InformationButton.IsVisible = false;
            }

            (BindingContext as ScanPayGoScannerItemDetailModel).IsItemDetailVisible = false;
            (BindingContext as ScanPayGoScannerItemDetailModel).AddToBasket = true;

        }

        /// <summary>
        /// Detail mode for an existing basket line: the detail panel is open at once, and the
        /// cancel and info buttons are hidden.
        /// </summary>
        public ScanPayGoScannerItemDetailView(LoyItem item, OneListItem basketItem)
        {
            mode = ScanPayGoScannerItemDetailViewMode.ItemDetail;
            InitializeComponent();
            (BindingContext as ScanPayGoScannerItemDetailModel).Item = item;
            (BindingContext as ScanPayGoScannerItemDetailModel).BasketItem = basketItem;
            (BindingContext as ScanPayGoScannerItemDetailModel).IsItemDetailVisible = true;
            (BindingContext as ScanPayGoScannerItemDetailModel).AddToBasket = true;
            CancelButton.IsVisible = false;
            InformationButton.IsVisible = false;

        }
        void ItemQtyRemove(object sender, EventArgs e)
        {
            // Decrement stops at 1, so 3 goes to 2 and then 1, and further taps leave it at 1.
            if ((BindingContext as ScanPayGoScannerItemDetailModel).ItemQty == 1)
            {
                return; // Cannot be less than 1
            }
            (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty = (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty - 1;
            (BindingContext as ScanPayGoScannerItemDetailModel).UpdateOneListItemQty();
        }

        /// <summary>
        /// No upper bound; each tap adds 1 and pushes the new quantity to the model.
        /// </summary>
        void ItemQtyAdd(object sender, EventArgs e)
        {

            (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty = (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty + 1;
            (BindingContext as ScanPayGoScannerItemDetailModel).UpdateOneListItemQty();
        }

        void CancelItem_Tapped(object sender, EventArgs e)
        {
            OnCancelItemPressed?.Invoke(this, null);
        }

        void ItemToBasket_Tapped(object sender, EventArgs e)
        {
            OnAddItemToBasketPressed?.Invoke(this, (BindingContext as ScanPayGoScannerItemDetailModel).ItemQty);
        }

        /// <summary>
        /// In AddToBasket mode this toggles the detail panel; in ItemDetail mode it raises the
        /// cancel event so the host closes the view.
        /// </summary>
        void OpenItemInfoView(object sender, EventArgs e)
        {
            if (mode == ScanPayGoScannerItemDetailViewMode.AddToBasket)
            {
                (BindingContext as ScanPayGoScannerItemDetailModel).IsItemDetailVisible = !(BindingContext as ScanPayGoScannerItemDetailModel).IsItemDetailVisible;
            }
            else if (mode == ScanPayGoScannerItemDetailViewMode.ItemDetail)
            {
                OnCancelItemPressed?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Removes the line through the model, then raises the cancel event so the host closes the
        /// view.
        /// </summary>
        private void DeleteItem(object sender, EventArgs e)
        {
            (BindingContext as ScanPayGoScannerItemDetailModel).DeleteFromBasket();
            OnCancelItemPressed?.Invoke(this, null);
        }
    }
}
