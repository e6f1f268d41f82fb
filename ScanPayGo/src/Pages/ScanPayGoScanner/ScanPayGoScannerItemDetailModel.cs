/*
 * Backs an item detail view in the scanner: it holds the scanned item, an edited quantity and,
 * optionally, the basket line being edited, and derives button visibility and a line amount from
 * them. Computed properties store nothing, so each setter raises change notifications for the
 * computed properties that read its field. Assigning BasketItem seeds the quantity from the basket
 * line. Edits stay local until UpdateOneListItemQty or DeleteFromBasket applies them to the shared
 * AppData.Basket.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Pages.Base;
using ScanPayGo.Utils;

namespace ScanPayGo.Pages.ScanPayGoScanner
{
    public class ScanPayGoScannerItemDetailModel : BaseModel
    {
        private decimal itemQty;
        private LoyItem item;
        private OneListItem basketItem;
        private int count;
        private bool isItemDetailVisible;
        private bool addToBasket;

        /// <summary>
        /// Besides its own name, the setter raises notifications for the amount and the three
        /// quantity buttons, because all of them read itemQty.
        /// </summary>
        public decimal ItemQty
        {
            get => itemQty;
            set
            {
                itemQty = value;
                NotifyPropertyChanged("ItemQty");
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("DecreaseQuantityButtonIsVisible");
                NotifyPropertyChanged("IncreaseQuantityButtonIsVisible");
                NotifyPropertyChanged("DeleteButtonIsVisible");
            }
        }

        /// <summary>
        /// Shown unless an item is set and its Price string is non-empty.
        /// </summary>
        public bool IncreaseQuantityButtonIsVisible
        {
            get
            {
                if (item != null && !string.IsNullOrEmpty(item.Price))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Hidden when the item has a non-empty Price; otherwise shown only above one, in both the
        /// add-to-basket and edit cases. For example, a quantity of 2 shows it and a quantity of 1
        /// hides it.
        /// </summary>
        public bool DecreaseQuantityButtonIsVisible
        {
            get
            {
                if (item != null && !string.IsNullOrEmpty(item.Price))
                {
                    return false;
                }

                if (addToBasket)
                {
                    if (itemQty > 1)
                    {
                        return true;
                    }

                    return false;
                }

                if (itemQty > 1)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Complements the decrease button when editing an existing line without a Price: a
        /// quantity of 1 shows delete instead of decrease, and a quantity of 2 shows decrease
        /// instead of delete.
        /// </summary>
        public bool DeleteButtonIsVisible
        {
            get
            {
                if (addToBasket || (item != null && !string.IsNullOrEmpty(item.Price)))
                {
                    return false;
                }

                if (itemQty > 1)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsItemDetailVisible
        {
            get => isItemDetailVisible;
            set
            {
                isItemDetailVisible = value;
                NotifyPropertyChanged("IsItemDetailVisible");
                NotifyPropertyChanged("EditQtyControlIsVisible");
                NotifyPropertyChanged("MoreInfoButtonIsVisible");
            }
        }

        public LoyItem Item
        {
            get => item;
            set
            {
                item = value;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Write-only. A null value clears the basket line but leaves ItemQty unchanged. A non-null
        /// value copies its Quantity through the ItemQty setter, so the dependent notifications
        /// fire.
        /// </summary>
        public OneListItem BasketItem
        {
            set
            {
                basketItem = value;
               if (basketItem != null)
               {
                  ItemQty = basketItem.Quantity;
               } 
            }
        }

        public int Count
        {
            get => count;
            set
            {
                count = value;
                NotifyPropertyChanged("Count");
            }
        }

        public bool AddToBasket
        {
            get => addToBasket;
            set
            {
                addToBasket = value;
                NotifyPropertyChanged("AddToBasket");
                NotifyPropertyChanged("MoreInfoButtonIsVisible");
                NotifyPropertyChanged("DecreaseQuantityButtonIsVisible");
                NotifyPropertyChanged("IncreaseQuantityButtonIsVisible");
                NotifyPropertyChanged("DeleteButtonIsVisible");
            }
        }

        /// <summary>
        /// False when Item is null, because null compared with false is false.
        /// </summary>
        public bool EditQtyControlIsVisible => Item?.ScaleItem == false;

        public bool MoreInfoButtonIsVisible => !IsItemDetailVisible && AddToBasket;

        /// <summary>
        /// The unit amount for the selected variant and unit of measure, either of which may be
        /// null, times the quantity. For example, 2.50 times 3 gives 7.50. It returns 0 when no
        /// item is set.
        /// </summary>
        public decimal Amount => item == null ?  0 : Item.AmtFromVariantsAndUOM(item.SelectedVariant?.Id, item.SelectedUnitOfMeasure?.Id)  * ItemQty;

        /// <summary>
        /// The quantity is written before CalculateBasket runs so that the recalculated totals
        /// include it. Nothing happens if no basket line was assigned.
        /// </summary>
        public void UpdateOneListItemQty()
        {
            if (basketItem != null)
            {
                basketItem.Quantity = ItemQty;
                AppData.Basket.CalculateBasket();
            }
        } 

        /// <summary>
        /// Nothing happens if no basket line was assigned.
        /// </summary>
        public void DeleteFromBasket()
        {
            if (basketItem != null)
            {
                AppData.Basket.RemoveItem(basketItem);
            }
        } 
    }
}
