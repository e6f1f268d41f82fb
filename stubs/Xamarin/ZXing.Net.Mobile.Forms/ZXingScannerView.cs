// Stand-in for the ZXing.Net.Mobile.Forms library: the camera scanner view, which reads the codes the host feeds it.
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, propertyChanged: OnIsScanningChanged);

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        private static readonly List<ZXingScannerView> scanningViews = new List<ZXingScannerView>();

        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// The views whose camera is open (IsScanning), oldest first. The host's scan command
        /// picks the ones on the current screen and calls SendScan on them.
        /// </summary>
        public static IReadOnlyList<ZXingScannerView> ScanningViews
        {
            get
            {
                lock (scanningViews)
                {
                    return scanningViews.ToArray();
                }
            }
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public void AutoFocus()
        {
        }

        /// <summary>
        /// The camera reads code: OnScanResult is raised, as the camera would, only while the view
        /// is scanning and analysing. Answers whether the code was read.
        /// </summary>
        public bool SendScan(string code, BarcodeFormat format = BarcodeFormat.EAN_13)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return false;
            }

            OnScanResult?.Invoke(new Result(code, null, null, format));
            return true;
        }

        private static void OnIsScanningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingScannerView)bindable;
            lock (scanningViews)
            {
                scanningViews.Remove(view);
                if ((bool)newValue)
                {
                    scanningViews.Add(view);
                }
            }
        }
    }
}
