// Stand-in for the maker's client framework: the service calls for the environment and published offers.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Shared
{
    public class SharedRepository : BaseRepository
    {
        public OmniEnvironment EnvironmentGet()
        {
            return PostData<OmniEnvironment>(new { }, "EnvironmentGet");
        }

        /// <summary>
        /// The general offers, and the card's own offers as well when a card id is given.
        /// </summary>
        public List<PublishedOffer> PublishedOffersGetByCardId(string cardId)
        {
            return PostData<List<PublishedOffer>>(new { cardId }, "PublishedOffersGetByCardId");
        }
    }
}
