/*
 * A popup page that shows an account code. The constructor writes the code into a view model,
 * which the XAML must set as BindingContext or the cast throws. The view model raises change
 * notifications for the code and supplies 700 by 700 barcode encoding options.
 */
using Xamarin.Forms.Xaml;
using ZXing.Common;

namespace ScanPayGo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpImageView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PopUpImageView(string accountScannerCode)
        {
            InitializeComponent();
            ((PopUpImageViewModel)BindingContext).AccountScannerCode = accountScannerCode;
        }
    }


    class PopUpImageViewModel : ScanPayGo.Pages.Base.BaseModel
    {
        private string accountScannerCode;
        public string AccountScannerCode
        {
            get => accountScannerCode;
            set
            {
                accountScannerCode = value;
                NotifyPropertyChanged("AccountScannerCode");
            }
        }

        public EncodingOptions BarcodeOptions
        {
            get => new EncodingOptions()
            {
                Height = 700,
                Width = 700,
            };
        }
    }
}
