using System;
using System.Threading.Tasks;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    /// <summary>
    /// The Braintree drop-in payment screen, given by the platform.
    /// </summary>
    public interface IBraintreePaymentService
    {
        /// <summary>
        /// Shows the drop-in; the outcome arrives through the events.
        /// </summary>
        Task<bool> ShowDropUI(string clientToken, double amount, string merchantId, int requestCode);

        event EventHandler<DropUIResult> OnDropUISuccessful;
        event EventHandler<string> OnTokenizationError;
    }
}
