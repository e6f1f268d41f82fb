/*
 * Carries a finished wallet payment from the platform code: the token to charge, the card's
 * network and details, the payer's name and billing address, and which wallet paid.
 */
using System;
using MelriVik.Omni.Domain.DataModel.Base.Retail;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    public class OnPaymentSuccessEventArgs : EventArgs
    {
        /// <summary>
        /// Which wallet produced the token.
        /// </summary>
        public enum PaymentType
        {
            GooglePay = 0,
            ApplePay = 1
        }

        /// <summary>
        /// The payment token (or Braintree nonce) to charge.
        /// </summary>
        public string Token { get; set; }
        public string CardNetwork { get; set; }
        public string CardDetails { get; set; }
        public string Name { get; set; }
        public Address BillingAddress { get; set; }
        public PaymentType Type { get; set; }
    }
}
