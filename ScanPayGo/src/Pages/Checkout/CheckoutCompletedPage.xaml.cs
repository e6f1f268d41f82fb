/*
 * Shows the checkout confirmation for a sales entry. Each constructor passes the entry and a
 * payment status to the page's CheckoutCompletedModel binding context, which loads the
 * confirmation text. The model's timer runs only while the page is visible, and both the back
 * button and the Done button end in the model's Done.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MelriVik.Omni.Domain.DataModel.Base.Enums;

namespace ScanPayGo.Pages.Checkout
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutCompletedPage : ContentPage
    {
        public enum CheckoutPaymentStatus { PaymentComplete, PaymentAtPos };

        /// <summary>
        /// Uses PaymentComplete as the default, so callers that give no status get the
        /// completed-payment text.
        /// </summary>
        public CheckoutCompletedPage(MelriVik.Omni.Domain.DataModel.Base.SalesEntries.SalesEntry salesEntry)
        {
            // This class never sets BindingContext itself, so the casts below depend on
            // InitializeComponent having set it first.
            InitializeComponent();
            ((CheckoutCompletedModel)BindingContext).SalesEntry = salesEntry;
            ((CheckoutCompletedModel)BindingContext).LoadConfirmationText(CheckoutPaymentStatus.PaymentComplete);
        }

        public CheckoutCompletedPage(MelriVik.Omni.Domain.DataModel.Base.SalesEntries.SalesEntry salesEntry, CheckoutPaymentStatus paymentStatus)
        {
            InitializeComponent();
            ((CheckoutCompletedModel)BindingContext).SalesEntry = salesEntry;
            ((CheckoutCompletedModel)BindingContext).LoadConfirmationText(paymentStatus);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((CheckoutCompletedModel)BindingContext).CreateTimer();
        }

        protected override void OnDisappearing()
        {
            // Stops the timer started in OnAppearing, so it does not keep running once the page is
            // hidden.
            base.OnDisappearing();
            ((CheckoutCompletedModel)BindingContext).StopTimer();
        }

        protected override bool OnBackButtonPressed()
        {
            Done();
            // Returning true consumes the back press, which leaves navigation to the model's Done
            // rather than the default page pop.
            return true;
        }

        void Done_OnClicked(object sender, EventArgs e)
        {
            Done();
        }

        private void Done()
        {
            ((CheckoutCompletedModel)BindingContext).Done();
        }
    }
}
