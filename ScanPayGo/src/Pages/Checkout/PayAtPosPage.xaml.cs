/*
 * Polls the order status on a repeating timer while the page is visible, and keeps the sales entry
 * on its binding model. Once the status reads DELIVERED, the model's order check decides whether
 * the basket check page or the checkout completed page is pushed, and the sales entry is passed
 * along to it.
 */
using System;
using System.Timers;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using static ScanPayGo.Utils.AppData;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayAtPosPage : ContentPage
    {
        private Timer checkStatusTimer;

        public PayAtPosPage(SalesEntry salesEntry)
        {
            InitializeComponent();
            ((PayAtPosModel)BindingContext).SalesEntry = salesEntry;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A new timer is made each time the page appears; its interval is in milliseconds, and
            // AutoReset keeps it firing until it is stopped.
            checkStatusTimer = new Timer(ScanPayGoAppSetup.CheckStatusTimer);
            checkStatusTimer.Elapsed += CheckStatusTimerOnElapsed;
            checkStatusTimer.AutoReset = true;
            checkStatusTimer.Enabled = true;
        }

        /// <summary>
        /// The timer stops at DELIVERED, so only one result page is pushed; it starts again if
        /// this page appears again.
        /// </summary>
        private async void CheckStatusTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // This runs on a thread-pool thread, and the status must match the exact uppercase
                // text.
                var orderStatus = await ((PayAtPosModel)BindingContext).OrderHasBeenScannedToPos();
                if (orderStatus.OrderStatus == "DELIVERED")
                {
                    ((Timer)sender).Stop();
                    CheckOrder();
                }
            }
            catch (Exception)
            {
                // The till could not be asked this time; the next tick asks again.
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Stops polling while another page, such as the pushed result page, covers this one.
            checkStatusTimer.Stop();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the user cannot leave this page
            // that way.
            return true;
        }

        private void CheckOrder()
        {
            // Navigation must run on the main thread, but this call comes from the timer's
            // background thread.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // True leads to the basket check; false completes checkout marked as paid at the
                // point of sale.
                if (await ((PayAtPosModel)BindingContext).CheckOrder())
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckBasketPage, new object[] { ((PayAtPosModel)BindingContext).SalesEntry }));
                else
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { ((PayAtPosModel)BindingContext).SalesEntry, CheckoutCompletedPage.CheckoutPaymentStatus.PaymentAtPos }));
            });
        }
    }
}
