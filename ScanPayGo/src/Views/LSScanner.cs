/*
 * Wraps a ZXing scanner view in a grid and creates it on first start, but only when camera
 * permission is granted. Each decoded barcode goes out through OnScanResult as an
 * LSScannerResultHandler, followed by a vibration that the vibrate field controls. Without
 * permission, StartScanning shows a popup with a localized error instead of scanning. StopScanning
 * drops the view and clears the grid's children, so the next StartScanning builds a fresh view and
 * subscribes to it again.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using AppResources = ScanPayGo.Strings.AppResources;

namespace ScanPayGo.Views
{
    public class LSScanner : Grid
    {
        private ZXingScannerView zXingScannerView;
        public event EventHandler<LSScannerResultHandler> OnScanResult;
        public bool vibrate = true;

        public LSScanner()
        {
        }

        /// <summary>
        /// Because this is async void, callers can't await it: the permission check finishes later,
        /// so scanning may begin after the call has returned.
        /// </summary>
        public async void StartScanning()
        {
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() == PermissionStatus.Granted)
            {
                if (zXingScannerView == null)
                {
                    zXingScannerView = new ZXingScannerView();
                    zXingScannerView.OnScanResult += ZXingScannerView_OnScanResult;
                    Children.Add(zXingScannerView);
                }

                if (zXingScannerView != null)
                {
                    zXingScannerView.IsEnabled = true; 
                    zXingScannerView.IsScanning = true;
                    zXingScannerView.AutoFocus();
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new PopUpView(AppResources.ResourceManager.GetString("ErrorMessage_CameraNotAllowed"), AppResources.ResourceManager.GetString("App_Ok"), null));
            }
        }

        /// <summary>
        /// The event is raised before vibrating, so subscribers get the barcode even if vibration
        /// throws. Any exception from Vibration, including unsupported hardware, is swallowed.
        /// </summary>
        void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            OnScanResult?.Invoke(this, new LSScannerResultHandler(result.Text));

            try
            {
                if (vibrate)
                {
                    Vibration.Vibrate();
                    Vibration.Vibrate(TimeSpan.FromSeconds(0.3));
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passing true turns vibration off for later scans; passing false turns it back on.
        /// </summary>
        public void StopVibrate(bool stopVibrate)
        {
            if(stopVibrate)
            {
                vibrate = false;
            }
            else
            {
                vibrate = true;
            }
        }

        public void StopScanning()
        {
            if (zXingScannerView != null)
            {
                zXingScannerView.IsEnabled = false; 
                zXingScannerView.IsScanning = false;
                zXingScannerView = null;
                // This removes every child of the grid, not only the scanner view.
                Children.Clear();
            }
        }

        public class LSScannerResultHandler
        {
            public string Barcode { get; set; }
            public LSScannerResultHandler(string barcode)
            {
                Barcode = barcode;
            }
        }
    }
}
