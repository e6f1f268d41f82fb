/*
 * Label-type strings carried in a scanner broadcast's label_type extra.
 * AndroidNotificationReceiver maps only the QR code and EAN-13 values, so the others give an
 * unknown barcode type.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ScanPayGo.Droid.Utils
{
    public class MotorolaUtils
    {
        public const string BarcodeTypeQrCode = "LABEL-TYPE-QRCODE";
        public const string BarcodeTypeUpca = "LABEL-TYPE-UPCA";
        public const string BarcodeTypeEan13 = "LABEL-TYPE-EAN13";
        public const string BarcodeTypeUpce0 = "LABEL-TYPE-UPCE0";
        public const string BarcodeTypeEan128 = "LABEL-TYPE-EAN128";
    }
}
