/*
 * Prices a weighed item. The selected variant and unit of measure give a per-item price text and a
 * base amount, and the base amount is multiplied by the weight. Setting Item zeroes the weight and
 * recomputes the prices. Setting Weight only raises a notification, so UpdatePrices must be called
 * afterwards to refresh Price.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using ScanPayGo.Pages.Base;

namespace ScanPayGo.Pages.ItemDetail
{
    public class WeightItemModel : BaseModel
    {
        private LoyItem item;
        public LoyItem Item
        {
            get => item;
            set
            {
                item = value;
                NotifyPropertyChanged();
                // The weight is written to the field directly, so the recompute that follows
                // yields a Price of zero.
                weight = default;
                UpdatePrices();
            }
        }

        private decimal weight;
        public decimal Weight
        {
            get => weight;
            set
            {
                weight = value;
                NotifyPropertyChanged();
            }
        }

        private string pricePerItem;
        public string PricePerItem
        {
            get => pricePerItem;
            set
            {
                pricePerItem = value;
                NotifyPropertyChanged();
            }
        }

        private decimal price;
        public decimal Price
        {
            get => price;
            set
            {
                price = value;
                NotifyPropertyChanged();
            }
        }

        public void UpdatePrices()
        {
            string uomId = string.Empty, variantId = string.Empty;
            // Item must be set before this runs; each id stays empty when nothing is selected for
            // it.
            if (item.SelectedUnitOfMeasure != null)
            {
                uomId = item.SelectedUnitOfMeasure.Id;
            }

            if (item.SelectedVariant != null)
            {
                variantId = item.SelectedVariant.Id;
            }

            PricePerItem = item.PriceFromVariantsAndUOM(variantId, uomId);
            decimal basePrice = item.AmtFromVariantsAndUOM(variantId, uomId);

            // For example, a base amount of 4.50 at a weight of 2.5 gives 11.25.
            Price = basePrice * weight;
        }
    }
}
