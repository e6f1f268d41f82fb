// Stand-in for the maker's client framework: an item's price for one variant and unit.
namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    /// <summary>
    /// An empty VariantId or UomId means the price holds for any variant or for the base unit.
    /// </summary>
    public class Price
    {
        public string ItemId { get; set; }
        public string VariantId { get; set; }
        public string UomId { get; set; }
        public decimal Amount { get; set; }
    }
}
