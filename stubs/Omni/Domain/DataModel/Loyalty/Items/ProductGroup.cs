// Stand-in for the maker's client framework: a product group inside an item category.
using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Items
{
    public class ProductGroup
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string ItemCategoryId { get; set; }

        /// <summary>
        /// Empty as the service sends it; the app fills it page by page.
        /// </summary>
        public List<LoyItem> Items { get; set; } = new List<LoyItem>();
    }
}
