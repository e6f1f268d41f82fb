// Stand-in for the maker's client framework: a customer order, as the service prices a basket and as the app posts it back with its payments.
using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Orders
{
    public enum OrderType
    {
        CashAndCarry = 0,
        PickUp = 1
    }

    /// <summary>
    /// The service answers a basket calculation with an order; the app adds the member, the
    /// order type and the payments and sends the same order to be created.
    /// </summary>
    public class Order
    {
        public string Id { get; set; }
        public string StoreId { get; set; }
        public string CardId { get; set; }
        public string ContactId { get; set; }
        public string ContactName { get; set; }
        public OrderType OrderType { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalDiscount { get; set; }
        public List<OrderLine> OrderLines { get; set; } = new List<OrderLine>();
        public List<OrderPayment> OrderPayments { get; set; } = new List<OrderPayment>();
    }
}
