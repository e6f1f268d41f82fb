// Stand-in for the Braintree drop-in payment UI for Android: a billing screen that the user leaves without paying, so it answers cancelled.
using Android.App;
using Android.Content;
using Android.OS;

namespace Com.Braintreepayments.Api
{
    public class DropInRequest : Java.Lang.Object
    {
        public DropInRequest ClientToken(string clientToken)
        {
            return this;
        }

        public Intent GetIntent(Context context)
        {
            return new Intent(context, typeof(DropInActivity));
        }
    }

    public class PaymentMethodNonce : Java.Lang.Object
    {
        public string Nonce { get; set; }

        public string TypeLabel { get; set; }
    }

    public class DropInResult : Java.Lang.Object
    {
        public const string ExtraDropInResult = "com.braintreepayments.api.dropin.EXTRA_DROP_IN_RESULT";

        public PaymentMethodNonce PaymentMethodNonce { get; set; }
    }

    /// <summary>
    /// The drop-in screen: it finishes without a result, which Android reports as cancelled.
    /// </summary>
    public class DropInActivity : Activity
    {
        public const string ExtraError = "com.braintreepayments.api.dropin.EXTRA_ERROR";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }
}
