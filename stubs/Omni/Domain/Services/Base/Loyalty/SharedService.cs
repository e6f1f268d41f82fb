// Stand-in for the maker's client framework: the service environment and published offers.
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.Setup;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Shared;

namespace MelriVik.Omni.Domain.Services.Base.Loyalty
{
    public class SharedService
    {
        private readonly SharedRepository repository;

        public SharedService(SharedRepository repository)
        {
            this.repository = repository;
        }

        public Task<OmniEnvironment> GetOmniEnvironmentAsync()
        {
            return Task.Run(() => repository.EnvironmentGet());
        }

        /// <summary>
        /// cardId "" gives the general offers only.
        /// </summary>
        public Task<List<PublishedOffer>> GetPublishedOffersByCardIdAsync(string cardId)
        {
            return Task.Run(() => repository.PublishedOffersGetByCardId(cardId));
        }
    }
}
