// Stand-in for the maker's client framework: a priced line of a customer order.
namespace MelriVik.Omni.Domain.DataModel.Loyalty.Orders
{
    public class OrderLine
    {
        public int LineNumber { get; set; }
        public string ItemId { get; set; }
        public string ItemDescription { get; set; }
        public string VariantId { get; set; }
        public string UomId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal Amount { get; set; }
    }
}
