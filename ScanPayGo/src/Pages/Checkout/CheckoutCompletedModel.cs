/*
 * View model for the checkout-completed screen: it exposes the sale, a clock value, confirmation
 * strings and a return command, and each setter raises a change notification under the property's
 * name. LoadConfirmationText fills the two strings from the payment status. Done empties the
 * basket and moves the user on, either to the survey page or to a fresh home navigation stack. The
 * clock runs only between CreateTimer and StopTimer.
 */
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using System;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using static ScanPayGo.Pages.Checkout.CheckoutCompletedPage;
using AppResources = ScanPayGo.Strings.AppResources;

namespace ScanPayGo.Pages.Checkout
{
    public class CheckoutCompletedModel : BaseModel
    {
        SalesEntry salesEntry;
        /// <summary>
        /// Created only in CreateTimer, so it stays null until that call.
        /// </summary>
        Timer aTimer;
        DateTime dateTime;
        ICommand returnTransactionScreen;

        string confirmationTitle;
        string confirmationText;

        public SalesEntry SalesEntry
        {
            get { return salesEntry; }
            set
            {
                salesEntry = value;
                NotifyPropertyChanged("SalesEntry");
            }
        }

        public DateTime Time
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                NotifyPropertyChanged("Time");
            }
        }

        public ICommand ReturnTransactionScreen
        {
            get { return returnTransactionScreen; }
            set
            {
                returnTransactionScreen = value;
                NotifyPropertyChanged("ReturnTransactionScreen");
            }
        }

        public string ConfirmationTitle
        {
            get { return confirmationTitle; }
            set
            {
                confirmationTitle = value;
                NotifyPropertyChanged("ConfirmationTitle");
            }
        }

        public string ConfirmationText
        {
            get { return confirmationText; }
            set
            {
                confirmationText = value;
                NotifyPropertyChanged("ConfirmationText");
            }
        }

        public CheckoutCompletedModel()
        {
            // The command wraps the private method so a bound control can trigger the return flow.
            ReturnTransactionScreen = new Command(() => ReturnToTransactionScreen());
        }

        /// <summary>
        /// Done is async void and is not awaited, so the history page is pushed as soon as Done
        /// reaches its first await. By then the main page may already have been replaced.
        /// </summary>
        private async void ReturnToTransactionScreen()
        {
            Done();
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.HistoryPage));

        }

        public void LoadConfirmationText(CheckoutPaymentStatus paymentStatus)
        {
            // Every status other than PaymentComplete counts as an order to be finished at a till.
            if (paymentStatus == CheckoutPaymentStatus.PaymentComplete)
            {
                ConfirmationTitle = AppResources.CheckoutCompletedPage_Confirmed;
                ConfirmationText = AppResources.CheckoutCompletedPage_ReceiptSent;
            }
            else
            {
                ConfirmationTitle = AppResources.CheckoutCompletedPage_OrderConfirmed;
                ConfirmationText = AppResources.CheckoutCompletedPage_FinalizeAtPos;
            }
        }

        /// <summary>
        /// The in-memory basket is cleared before navigation, and the stored basket is deleted only
        /// after that navigation step has finished.
        /// </summary>
        public async void Done()
        {
            AppData.Basket.Clear();
            if (AppData.ScanPayGoAppSetup.CustomerSurveyEnabled)
            {
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ExperiencePage));
            }
            else
            {
                // Assigning a new NavigationPage discards the previous navigation stack, so Back
                // cannot return to checkout.
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
            }
            await new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().DeleteBasket();
        }

        public void CreateTimer()
        {
            // Interval is in milliseconds, so Elapsed fires once per second.
            aTimer = new System.Timers.Timer(1000);
            // Hook up the Elapsed event for the timer.
            aTimer.Elapsed += ATimer_Elapsed;
            // With AutoReset true the timer keeps firing until stopped, rather than once.
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        private void ATimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so this setter and its change notification run
            // off the UI thread.
            Time = DateTime.Now;
        }

        public void StopTimer()
        {
            // Throws if CreateTimer was never called, since aTimer is still null.
            aTimer.Stop();
        }
    }
}
