// Stand-in for the maker's client framework: a discount the service gave a list line.
using System;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneListItemDiscount
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string OfferId { get; set; }
        public string Description { get; set; }
        public decimal DiscountAmount { get; set; }
    }
}
