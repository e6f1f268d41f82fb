using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils
{
    /// <summary>
    /// Delivers what a device's built-in barcode scanner reads.
    /// </summary>
    public interface INotificationReceiver
    {
        event EventHandler<BarcodeScannedEventArgs> BarcodeScanned;
    }
}
