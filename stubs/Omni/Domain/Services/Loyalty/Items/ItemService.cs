// Stand-in for the maker's client framework: item, catalogue and hierarchy look-ups.
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;

namespace MelriVik.Omni.Domain.Services.Loyalty.Items
{
    public class ItemService
    {
        private readonly LoyItemRepository repository;

        public ItemService(LoyItemRepository repository)
        {
            this.repository = repository;
        }

        public Task<LoyItem> GetItemAsync(string itemId)
        {
            return Task.Run(() => repository.ItemGetById(itemId));
        }

        public Task<LoyItem> GetItemByBarcodeAsync(string barcode, string storeId)
        {
            return Task.Run(() => repository.ItemGetByBarcode(barcode, storeId));
        }

        public Task<List<ItemCategory>> GetItemCategoriesAsync()
        {
            return Task.Run(() => repository.ItemCategoriesGetAll());
        }

        public Task<List<LoyItem>> GetItemsByItemSearchAsync(string query, int maxResults = int.MaxValue, bool includeDetails = false)
        {
            return Task.Run(() => repository.ItemsSearch(query, maxResults, includeDetails));
        }

        public Task<List<LoyItem>> GetItemsByPageAsync(int pageSize, int pageNumber, string itemCategoryId, string productGroupId, string search, bool includeDetails)
        {
            return Task.Run(() => repository.ItemsPage(pageSize, pageNumber, itemCategoryId, productGroupId, search, includeDetails));
        }

        public Task<List<Hierarchy>> GetHierarchiesAsync(string storeId)
        {
            return Task.Run(() => repository.HierarchiesGet(storeId));
        }
    }
}
