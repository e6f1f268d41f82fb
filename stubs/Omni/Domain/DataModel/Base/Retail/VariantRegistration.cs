// Stand-in for the maker's client framework: one variant (size, colour ...) of an item.
using Microsoft.EntityFrameworkCore;

namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    /// <summary>
    /// Variant ids are only unique within an item, so the local database keys a variant by both
    /// ids, whichever context creates the tables.
    /// </summary>
    [PrimaryKey(nameof(Id), nameof(ItemId))]
    public class VariantRegistration
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Views show a variant by binding to the object itself.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Description) ? Id : Description;
        }
    }
}
