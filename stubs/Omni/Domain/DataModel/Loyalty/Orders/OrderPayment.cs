// Stand-in for the maker's client framework: a payment made on a customer order.
using System;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Orders
{
    public class OrderPayment
    {
        /// <summary>
        /// In the payment's currency: points for a loyalty payment.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Currency units per payment unit (for points: currency per point).
        /// </summary>
        public decimal CurrencyFactor { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// The till's tender: "1" card, "3" loyalty points.
        /// </summary>
        public string TenderType { get; set; }

        public PaymentType PaymentType { get; set; }
        public string AuthorizationCode { get; set; }
        public string CardNumber { get; set; }
        public string CardType { get; set; }
        public string EFTCardType { get; set; }
        public string ExternalReference { get; set; }
        public string TokenNumber { get; set; }
        public DateTime PreApprovedValidDate { get; set; }
    }
}
