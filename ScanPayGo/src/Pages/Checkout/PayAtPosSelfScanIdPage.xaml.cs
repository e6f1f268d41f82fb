/*
 * Shows checkout details for a sales entry by handing it to the page's PayAtPosModel binding
 * context, and on a button tap scans a barcode whose text becomes the admin PIN.
 */
namespace ScanPayGo.Pages.Checkout {
    using System;
    using Xamarin.Forms;
    using global::MelriVik.Omni.Domain.DataModel.Base.SalesEntries;

    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PayAtPosSelfScanIdPage : ContentPage {

        public PayAtPosSelfScanIdPage(SalesEntry salesEntry) {
            // Must run first: the next line casts BindingContext to PayAtPosModel and expects it
            // to be set already.
            this.InitializeComponent();
            ((PayAtPosModel)(this.BindingContext)).SalesEntry  = salesEntry;
        }

        async private void PayNowButtonClicked(Object sender, EventArgs e) {
            var scanner = new ZXing.Mobile.MobileBarcodeScanner();
            var scanResult = await scanner.Scan();

            // A null scan result or empty text both give an empty string.
            var adminPin = string.IsNullOrEmpty(scanResult?.Text) ? "" : scanResult.Text;
        }
    }
}
