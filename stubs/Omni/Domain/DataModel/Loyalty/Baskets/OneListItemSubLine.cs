// Stand-in for the maker's client framework: a sub line of a list line (e.g. a deal's component).
using System;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneListItemSubLine
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string ItemId { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
    }
}
