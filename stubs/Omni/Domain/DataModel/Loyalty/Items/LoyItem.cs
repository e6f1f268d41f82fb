// Stand-in for the maker's client framework: a sellable item as the loyalty service sends it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base.Retail;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Items
{
    public class LoyItem
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// Set only when the scanned barcode itself carried the price (a scale label); the item is
        /// then added once, with GrossWeight as its quantity.
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// Weight read from a scale label barcode.
        /// </summary>
        public decimal GrossWeight { get; set; }

        /// <summary>
        /// Sold by weight: the shopper enters the weight.
        /// </summary>
        public bool ScaleItem { get; set; }

        public ImageView DefaultImage { get; set; }
        public UnitOfMeasure SalesUom { get; set; }
        public VariantRegistration SelectedVariant { get; set; }
        public UnitOfMeasure SelectedUnitOfMeasure { get; set; }
        public List<Price> Prices { get; set; } = new List<Price>();

        /// <summary>
        /// Unit price for the variant and unit; 0 when the item has no price.
        /// </summary>
        public decimal AmtFromVariantsAndUOM(string variantId, string uomId)
        {
            var price = FindPrice(variantId, uomId);
            return price == null ? 0m : price.Amount;
        }

        /// <summary>
        /// The unit price for the variant and unit as text with two decimals, e.g. "3.50";
        /// without a price list, the price the barcode carried (or an empty string).
        /// </summary>
        public string PriceFromVariantsAndUOM(string variantId, string uomId)
        {
            var price = FindPrice(variantId, uomId);
            if (price == null)
            {
                return Price ?? string.Empty;
            }

            return price.Amount.ToString("N2", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Picks the price that fits best: an exact variant and unit first; a price with no
        /// variant or no unit counts as fitting any. An empty id asks for no particular variant or
        /// unit. When nothing fits, the first price is taken.
        /// </summary>
        private Price FindPrice(string variantId, string uomId)
        {
            if (Prices == null || Prices.Count == 0)
            {
                return null;
            }

            Price best = null;
            int bestScore = -1;
            foreach (var price in Prices)
            {
                int score = 0;
                if (!string.IsNullOrEmpty(price.VariantId))
                {
                    if (!Same(price.VariantId, variantId))
                        continue;
                    score += 2;
                }
                if (!string.IsNullOrEmpty(price.UomId))
                {
                    if (!string.IsNullOrEmpty(uomId) && !Same(price.UomId, uomId))
                        continue;
                    if (Same(price.UomId, uomId))
                        score += 1;
                }
                if (score > bestScore)
                {
                    best = price;
                    bestScore = score;
                }
            }

            return best ?? Prices.First();
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
