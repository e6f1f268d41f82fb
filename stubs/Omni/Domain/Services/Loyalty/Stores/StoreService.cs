// Stand-in for the maker's client framework: store look-ups.
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;

namespace MelriVik.Omni.Domain.Services.Loyalty.Stores
{
    public class StoreService
    {
        private readonly StoreRepository repository;

        public StoreService(StoreRepository repository)
        {
            this.repository = repository;
        }

        public Task<List<Store>> GetStoresAsync()
        {
            return Task.Run(() => repository.StoresGetAll());
        }
    }
}
