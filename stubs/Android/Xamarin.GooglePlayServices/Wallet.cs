// Stand-in for Google Play services (Android.Gms.Wallet): Google Pay, which has no card on this device, so its payment sheet closes as cancelled.
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Wallet
{
    public static class WalletConstants
    {
        public const int EnvironmentProduction = 1;
        public const int EnvironmentTest = 3;
        public const int PaymentMethodCard = 1;
        public const int PaymentMethodTokenizedCard = 2;
    }

    public static class WalletClass
    {
        public static PaymentsClient GetPaymentsClient(Activity activity, WalletOptions options)
        {
            return new PaymentsClient();
        }

        public class WalletOptions : Java.Lang.Object
        {
            public class Builder
            {
                public Builder SetEnvironment(int environment)
                {
                    return this;
                }

                public WalletOptions Build()
                {
                    return new WalletOptions();
                }
            }
        }
    }

    public class PaymentsClient : Java.Lang.Object
    {
        /// <summary>
        /// The task that the payment sheet resolves; with no card to pay by, it ends cancelled.
        /// </summary>
        public Tasks.Task LoadPaymentData(PaymentDataRequest request)
        {
            return Tasks.Task.FromException(new ApiException(new Statuses(AutoResolveHelper.CanceledStatus)));
        }

        /// <summary>
        /// No card is set up in Google Pay on this device.
        /// </summary>
        public System.Threading.Tasks.Task<Java.Lang.Boolean> IsReadyToPayAsync(IsReadyToPayRequest request)
        {
            return System.Threading.Tasks.Task.FromResult(Java.Lang.Boolean.False);
        }
    }

    public class IsReadyToPayRequest : Java.Lang.Object
    {
        public static Builder NewBuilder()
        {
            return new Builder();
        }

        public class Builder
        {
            public Builder AddAllowedPaymentMethod(int paymentMethod)
            {
                return this;
            }

            public IsReadyToPayRequest Build()
            {
                return new IsReadyToPayRequest();
            }
        }
    }

    public class PaymentDataRequest : Java.Lang.Object
    {
        public static PaymentDataRequest FromJson(string json)
        {
            return json == null ? null : new PaymentDataRequest();
        }
    }

    public class PaymentData : Java.Lang.Object
    {
        public const string ExtraPaymentData = "com.google.android.gms.wallet.PaymentData";

        private readonly string json;

        public PaymentData(string json)
        {
            this.json = json;
        }

        public static PaymentData GetFromIntent(Intent data)
        {
            return data?.GetParcelableExtra(ExtraPaymentData) as PaymentData;
        }

        public string ToJson()
        {
            return json;
        }
    }

    public static class AutoResolveHelper
    {
        public const int ResultError = 1;

        internal const int CanceledStatus = 16;

        public const string ExtraStatus = "com.google.android.gms.common.api.AutoResolveHelper.status";

        /// <summary>
        /// Shows the payment sheet for the task; its outcome comes back to the activity's
        /// OnActivityResult with the request code.
        /// </summary>
        public static void ResolveTask(Tasks.Task task, Activity activity, int requestCode)
        {
            activity.StartActivityForResult(new Intent(activity, typeof(PaymentSheetActivity)), requestCode);
        }

        public static Statuses GetStatusFromIntent(Intent data)
        {
            return data?.GetParcelableExtra(ExtraStatus) as Statuses;
        }
    }

    /// <summary>
    /// The Google Pay sheet: with no card to pay by, the user can only close it, so it finishes
    /// without a result, which Android reports as cancelled.
    /// </summary>
    internal class PaymentSheetActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }
}
