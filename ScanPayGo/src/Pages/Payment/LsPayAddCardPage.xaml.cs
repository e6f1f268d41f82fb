/*
 * Hosts the add-card web view. On appearing it starts the model's card flow. When a navigation
 * finishes exactly at the model's redirect address, it pops itself, but only while it is still the
 * top page.
 */
using System.Linq;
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
            // The add-card call may have closed this page already.
            if (e.Url == ((LsPayAddCardModel)BindingContext).RedirectUrl && Navigation.NavigationStack.LastOrDefault() == this)
            {
                await Navigation.PopAsync(true);
            }
        }
    }
  
   
}
