// Stand-in for the LSPay client library: the e-commerce requests and answers (customers, cards, checkouts).
namespace LSPay.Domain.ECOM
{
    public class Customer
    {
        public string Name { get; set; }

        public string PSPCustomerID { get; set; }
    }

    public class Card
    {
        public string CardToken { get; set; }

        public string MaskedCardNumber { get; set; }

        public string CardIssuer { get; set; }

        public string CardExpiryDate { get; set; }
    }

    public class PaymentMethodRequest
    {
        public Customer Customer { get; set; }
    }

    public class PaymentMethodResponse
    {
        public Customer Customer { get; set; }

        /// <summary>
        /// Null when no card was added.
        /// </summary>
        public Card Card { get; set; }
    }

    public class CheckoutRequest
    {
        public decimal Amount { get; set; }

        public string CardToken { get; set; }

        public CurrencyCode CurrencyCode { get; set; }

        public Customer Customer { get; set; } = new Customer();
    }

    public class CheckoutResponse
    {
        public Status Status { get; set; }

        /// <summary>
        /// Set when the status is Completed.
        /// </summary>
        public Payment Payment { get; set; }

        /// <summary>
        /// Why the checkout was not completed.
        /// </summary>
        public string Message { get; set; }
    }

    public class Payment
    {
        public string TransactionID { get; set; }
    }

    public enum Status
    {
        Completed,
        Declined,
        Failed
    }
}
