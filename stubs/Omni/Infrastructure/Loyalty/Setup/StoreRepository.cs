// Stand-in for the maker's client framework: the service call for stores.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup
{
    public class StoreRepository : BaseRepository
    {
        public List<Store> StoresGetAll()
        {
            return PostData<List<Store>>(new { }, "StoresGetAll");
        }
    }
}
