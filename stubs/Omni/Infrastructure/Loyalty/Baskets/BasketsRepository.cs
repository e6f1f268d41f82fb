// Stand-in for the maker's client framework: the service calls for customer orders.
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets
{
    public class BasketsRepository : BaseRepository
    {
        /// <summary>
        /// Creates the order with its payments; the answer is the sale, with the customer order
        /// number the till uses.
        /// </summary>
        public SalesEntry OrderCreate(Order order)
        {
            return PostData<SalesEntry>(new { order }, "OrderCreate");
        }

        public OrderStatusResponse OrderStatusCheck(string customerOrderNo)
        {
            return PostData<OrderStatusResponse>(new { customerOrderNo }, "OrderStatusCheck");
        }

        /// <summary>
        /// True when the order that reached the till is not paid in full, so the shopper must see
        /// staff.
        /// </summary>
        public bool CheckOrder(SalesEntry salesEntry)
        {
            return PostData<bool>(new { salesEntry }, "CheckOrder");
        }
    }
}
