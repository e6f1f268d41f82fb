// Stand-in for the maker's client framework: the service calls for purchase history and the card provider's client token.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders
{
    public class TransactionRepository : BaseRepository
    {
        /// <summary>
        /// The card's sales, at most max of them, without their lines.
        /// </summary>
        public List<SalesEntry> SalesEntriesGetByCardId(string cardId, int max)
        {
            return PostData<List<SalesEntry>>(new { cardId, max }, "SalesEntriesGetByCardId");
        }

        public SalesEntry SalesEntryGetById(string id, DocumentIdType type)
        {
            return PostData<SalesEntry>(new { id, type }, "SalesEntryGetById");
        }

        public ClientToken PaymentClientTokenGet(string customerId)
        {
            return PostData<ClientToken>(new { customerId }, "PaymentClientTokenGet");
        }
    }
}
