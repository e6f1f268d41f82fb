using System;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    /// <summary>
    /// The phone's own wallet payment (Google Pay), given by the platform. MakePayment starts a
    /// payment; one of the three events reports how it ended.
    /// </summary>
    public interface IPlatformPayment
    {
        string ButtonText { get; }

        void Init(ScanPayGoSetup setup);

        void MakePayment(decimal amount);

        event EventHandler<OnPaymentSuccessEventArgs> OnPaymentSuccessful;
        event EventHandler<string> OnTokenizationError;
        event EventHandler OnTokenizationCancelled;
    }
}
