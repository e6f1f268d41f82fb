// Stand-in for the maker's client framework: purchase history and the card provider's client token.
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders;

namespace MelriVik.Omni.Domain.Services.Loyalty.Transactions
{
    public class TransactionService
    {
        private readonly TransactionRepository repository;

        public TransactionService(TransactionRepository repository)
        {
            this.repository = repository;
        }

        public Task<List<SalesEntry>> GetSalesEntriesAsync(string cardId, int max = 100)
        {
            return Task.Run(() => repository.SalesEntriesGetByCardId(cardId, max));
        }

        public Task<SalesEntry> SalesEntryGetByIdAsync(string id, DocumentIdType type)
        {
            return Task.Run(() => repository.SalesEntryGetById(id, type));
        }

        public Task<ClientToken> PaymentClientTokenGetAsync(string customerId)
        {
            return Task.Run(() => repository.PaymentClientTokenGet(customerId));
        }
    }
}
