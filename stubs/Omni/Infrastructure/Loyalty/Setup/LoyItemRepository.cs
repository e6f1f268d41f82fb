// Stand-in for the maker's client framework: the service calls for items, the catalogue and hierarchies.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup
{
    public class LoyItemRepository : BaseRepository
    {
        public LoyItem ItemGetById(string itemId)
        {
            return PostData<LoyItem>(new { itemId }, "ItemGetById");
        }

        /// <summary>
        /// Fails with ItemNotFound for an unknown barcode.
        /// </summary>
        public LoyItem ItemGetByBarcode(string barcode, string storeId)
        {
            return PostData<LoyItem>(new { barcode, storeId }, "ItemGetByBarcode");
        }

        public List<ItemCategory> ItemCategoriesGetAll()
        {
            return PostData<List<ItemCategory>>(new { }, "ItemCategoriesGetAll");
        }

        public List<LoyItem> ItemsSearch(string query, int max, bool includeDetails)
        {
            return PostData<List<LoyItem>>(new { query, max, includeDetails }, "ItemsSearch");
        }

        /// <summary>
        /// One page (numbered from 0) of the items of a category and product group whose
        /// description contains search.
        /// </summary>
        public List<LoyItem> ItemsPage(int pageSize, int page, string categoryId, string productGroupId, string search, bool includeDetails)
        {
            return PostData<List<LoyItem>>(new { pageSize, page, categoryId, productGroupId, search, includeDetails }, "ItemsPage");
        }

        public List<Hierarchy> HierarchiesGet(string storeId)
        {
            return PostData<List<Hierarchy>>(new { storeId }, "HierarchiesGet");
        }
    }
}
