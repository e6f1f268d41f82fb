// Stand-in for the maker's client framework: a top-level catalogue category with its product groups.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Retail;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Items
{
    public class ItemCategory
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public ImageView DefaultImage { get; set; }
        public List<ProductGroup> ProductGroups { get; set; } = new List<ProductGroup>();
    }
}
