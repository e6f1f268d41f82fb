using Android.App;
using Android.Content;
using Com.Braintreepayments.Api;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ScanPayGo.Droid.Payment.AndroidBraintreePaymentService))]
namespace ScanPayGo.Droid.Payment
{
    public class AndroidBraintreePaymentService : IBraintreePaymentService
    {
        /// <summary>
        /// The service whose drop-in is open, so the result arriving in MainActivity's
        /// OnActivityResult can be routed back to it.
        /// </summary>
        private static AndroidBraintreePaymentService current;
        private int dropUIRequestCode;
        private TaskCompletionSource<bool> dropUITask;

        public event EventHandler<DropUIResult> OnDropUISuccessful;
        public event EventHandler<string> OnTokenizationError;

        /// <summary>
        /// The task ends when the drop-in closes: true when paid, false on an error, cancelled
        /// when the user leaves it.
        /// </summary>
        public Task<bool> ShowDropUI(string clientToken, double amount, string merchantId, int requestCode)
        {
            current = this;
            dropUIRequestCode = requestCode;
            dropUITask = new TaskCompletionSource<bool>();
            DropInRequest dropInRequest = new DropInRequest().ClientToken(clientToken);
            Platform.CurrentActivity.StartActivityForResult(dropInRequest.GetIntent(Platform.CurrentActivity), requestCode);
            return dropUITask.Task;
        }

        public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Results of requests the drop-in did not start are ignored.
            if (current != null && requestCode == current.dropUIRequestCode)
            {
                current.ProcessDropUIResult(resultCode, data);
            }
        }

        private void ProcessDropUIResult(Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                DropInResult result = (DropInResult)data.GetParcelableExtra(DropInResult.ExtraDropInResult);
                OnDropUISuccessful?.Invoke(this, new DropUIResult
                {
                    Nonce = result.PaymentMethodNonce.Nonce,
                    Type = result.PaymentMethodNonce.TypeLabel
                });
                dropUITask.TrySetResult(true);
            }
            else if (resultCode == Result.Canceled)
            {
                dropUITask.TrySetCanceled();
            }
            else
            {
                Java.Lang.Exception error = (Java.Lang.Exception)data.GetSerializableExtra(DropInActivity.ExtraError);
                OnTokenizationError?.Invoke(this, error.Message);
                dropUITask.TrySetResult(false);
            }
        }
    }
}
