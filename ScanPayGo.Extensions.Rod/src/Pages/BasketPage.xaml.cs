/*
 * Runs the basket screen: while it is visible, each scanned barcode is added to the basket of the
 * bound HomeModel, and the checkout button has that model calculate the basket, opening the
 * payment page only when an order comes back. Scans are handled only between appearing and
 * disappearing.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Pages.Home;
using ScanPayGo.Routing;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Extensions.Rod.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : ContentPage
    {
        INotificationReceiver notificationReceiver;

        public BasketPage()
        {
            InitializeComponent();
            Title = Strings.AppResources.ResourceManager.GetString("BasketPage_Title");
            notificationReceiver = DependencyService.Get<INotificationReceiver>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;

            notificationReceiver.BarcodeScanned += NotificationReceiverOnBarcodeScanned;
        }

        protected override void OnDisappearing()
        {
            // This pairs with the subscription in OnAppearing; without it each reappearance would
            // add another handler, and one scan would add the item several times.
            notificationReceiver.BarcodeScanned -= NotificationReceiverOnBarcodeScanned;
            base.OnDisappearing();
        }

        async void NotificationReceiverOnBarcodeScanned(object sender, BarcodeScannedEventArgs e)
        {
            // The cast requires BindingContext to already be a HomeModel when a scan arrives.
            await ((HomeModel)BindingContext).AddItemToBasket(e.Barcode);
        }

        private async void Checkout_OnClicked(object sender, EventArgs e)
        {
            var order = await ((HomeModel)BindingContext).CalculateBasket();
            // A null order leaves the user on this page.
            if (order != null)
            {
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.PaymentPage, new object[] { order }));
            }
        }
    }
}
