/*
 * Turns scanner broadcast intents into BarcodeScanned events. The constructor registers a
 * BroadcastReceiver on the application context for one fixed action. OnSignalReceived reads the
 * scanned data and label type from the intent extras, maps the label type to a BarcodeType, and
 * raises the event when there is data. Receiver is a small adapter that hands each intent to the
 * delegate it was given.
 */
using System;
using Android.App;
using Android.Content;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using static MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.BarcodeScannedEventArgs;

[assembly: Xamarin.Forms.Dependency(typeof(ScanPayGo.Droid.Utils.AndroidNotificationReceiver))]
namespace ScanPayGo.Droid.Utils
{
    public class AndroidNotificationReceiver : INotificationReceiver
    {
        /// <summary>
        /// Guards registration per instance only, so a second instance registers a second receiver.
        /// </summary>
        private bool initialized;

        public AndroidNotificationReceiver()
        {
            Initialize();
        }

        public void Initialize()
        {
            if (initialized == false)
            {
                var intentFilter = new IntentFilter();
                intentFilter.AddAction("MelriVik.Moto.TC55");
                // Registered on the application context rather than an activity, so scans are
                // received without depending on which screen is showing.
                Application.Context.RegisterReceiver(new Receiver(OnSignalReceived), intentFilter);
                initialized = true;
            }
        }

        private void OnSignalReceived(Intent intent)
        {
            //Intent { act = MelriVik.Moto.TC55 (has extras)} -> Scan Result {com.motorolasolutions.emdk.datawedge.data_string=8710257990132, com.motorolasolutions.emdk.datawedge.label_type=LABEL-TYPE-EAN13, com.motorolasolutions.emdk.datawedge.source=scanner, com.motorolasolutions.emdk.datawedge.decode_mode=barcode}
            if (intent.Action == "MelriVik.Moto.TC55" && intent.Extras != null)
            {
                // Stays Unknown for a missing label type and for any type other than QR and
                // EAN-13, such as UPC-A.
                var type = BarcodeType.Unknown;
                var scanResult = intent.Extras.GetString("com.motorolasolutions.emdk.datawedge.data_string", String.Empty);
                var barcodeType = intent.Extras.GetString("com.motorolasolutions.emdk.datawedge.label_type", String.Empty);
                if (!string.IsNullOrEmpty(barcodeType))
                {
                    if (barcodeType == MotorolaUtils.BarcodeTypeQrCode)
                    {
                        type = BarcodeType.Qr;
                    }
                    else if (barcodeType == MotorolaUtils.BarcodeTypeEan13)
                    {
                        type = BarcodeType.Ean13;
                    }
                }
                // An intent with empty or missing scan data raises no event, even when its label
                // type is known.
                if (!String.IsNullOrEmpty(scanResult))
                {
                    BarcodeScanned?.Invoke(this,
                        new BarcodeScannedEventArgs { Barcode = scanResult, Type = type });
                }
            }
        }

        public event EventHandler<BarcodeScannedEventArgs> BarcodeScanned;
    }

    /// <summary>
    /// Passes every received intent straight to the delegate given at construction; filtering by
    /// action is left to that delegate.
    /// </summary>
    public class Receiver : global::Android.Content.BroadcastReceiver
    {
        private Action<Intent> onSignalReceived;

        public Receiver(Action<Intent> onSignalReceived)
        {
            this.onSignalReceived = onSignalReceived;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            onSignalReceived(intent);
        }
    }
}
