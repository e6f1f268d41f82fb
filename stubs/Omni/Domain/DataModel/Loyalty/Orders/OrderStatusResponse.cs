// Stand-in for the maker's client framework: the state of a customer order at the till.
namespace MelriVik.Omni.Domain.DataModel.Loyalty.Orders
{
    public class OrderStatusResponse
    {
        /// <summary>
        /// E.g. "PENDING", or "DELIVERED" once the till has taken the order.
        /// </summary>
        public string OrderStatus { get; set; }
    }
}
