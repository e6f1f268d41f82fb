// Stand-in for the maker's client framework: creating customer orders and following them at the till.
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;

namespace MelriVik.Omni.Domain.Services.Loyalty.Baskets
{
    public class BasketService
    {
        private readonly BasketsRepository repository;

        public BasketService(BasketsRepository repository)
        {
            this.repository = repository;
        }

        public Task<SalesEntry> OrderCreateAsync(Order order)
        {
            return Task.Run(() => repository.OrderCreate(order));
        }

        public Task<OrderStatusResponse> OrderStatusCheckAsync(string customerOrderNo)
        {
            return Task.Run(() => repository.OrderStatusCheck(customerOrderNo));
        }

        /// <summary>
        /// True when the order is not paid in full.
        /// </summary>
        public Task<bool> CheckOrder(SalesEntry salesEntry)
        {
            return Task.Run(() => repository.CheckOrder(salesEntry));
        }
    }
}
