/*
 * Carries one barcode read by a device's built-in scanner: its text and its kind, which is Unknown
 * unless set.
 */
using System;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils
{
    public class BarcodeScannedEventArgs : EventArgs
    {
        public enum BarcodeType
        {
            Unknown = 0,
            Qr = 1,
            Ean13 = 2
        }

        public string Barcode { get; set; }
        public BarcodeType Type { get; set; }
    }
}
