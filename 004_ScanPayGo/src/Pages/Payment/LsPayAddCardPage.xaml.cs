using MelriVik.Omni.Domain.DataModel.ScanPayGo;
using ScanPayGo.Utils;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LsPayAddCardPage : ContentPage
    {
      
        public LsPayAddCardPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((LsPayAddCardModel)BindingContext).LoadPaymentPage();
        }
        
        private async void WebView_OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (e.Url == ((LsPayAddCardModel)BindingContext).RedirectUrl)
            {
                await Navigation.PopAsync(true);
            }
        }
    }
  
   
}
