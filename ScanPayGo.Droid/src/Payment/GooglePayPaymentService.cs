/*
 * Google Pay implementation of IPlatformPayment. Init stores the setup, and the JSON builders read
 * the allowed card networks, auth methods, gateway tokenization JSON, merchant name, country and
 * currency from it, so Init must be called before MakePayment. MakePayment builds a Google Pay API
 * 2.0 PaymentDataRequest and hands it, as a string, to MainActivity.MakeGooglePayment together
 * with a payments client. The outcome comes back through ProcessPaymentSuccess,
 * ProcessPaymentError or ProcessPaymentCancelled, and each of these raises the matching event.
 * IsAvailable and MakePayment do nothing useful unless the current activity is MainActivity.
 */
using Android.Gms.Wallet;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using Org.Json;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ScanPayGo.Droid.Payment.GooglePayPaymentService))]
namespace ScanPayGo.Droid.Payment
{
    public class GooglePayPaymentService : Java.Lang.Object, IPlatformPayment
    {
        /// <summary>
        /// Null until Init is called; every request builder below reads from it.
        /// </summary>
        private ScanPayGoSetup scanPayGoSetup;

        public event EventHandler<OnPaymentSuccessEventArgs> OnPaymentSuccessful;
        public event EventHandler<string> OnTokenizationError;
        public event EventHandler OnTokenizationCancelled;

        public string ButtonText => "Google Pay";

        public void Init(ScanPayGoSetup setup)
        {
            scanPayGoSetup = setup;
        }

        /// <summary>
        /// Version header shared by the readiness and payment-data requests.
        /// </summary>
        private static JSONObject GetBaseRequest()
        {
            return new JSONObject()
              .Put("apiVersion", 2)
              .Put("apiVersionMinor", 0);
        }

        /// <summary>
        /// The card networks and auth methods are stored in the setup as JSON array strings and
        /// parsed here. A full billing address is required because ProcessPaymentSuccess reads its
        /// fields.
        /// </summary>
        private JSONObject GetBaseCardPaymentMethod()
        {
            JSONObject cardPaymentMethod = new JSONObject();
            cardPaymentMethod.Put("type", "CARD");

            JSONObject parameters = new JSONObject();
            parameters.Put("allowedAuthMethods", new JSONArray(scanPayGoSetup.GooglePayAllowedAuthMethodsJson));
            parameters.Put("allowedCardNetworks", new JSONArray(scanPayGoSetup.GooglePayAllowedCardNetworksJson));
            parameters.Put("billingAddressRequired", true);

            JSONObject billingAddressParameters = new JSONObject();
            billingAddressParameters.Put("format", "FULL");
            parameters.Put("billingAddressParameters", billingAddressParameters);

            cardPaymentMethod.Put("parameters", parameters);

            return cardPaymentMethod;
        }

        /// <summary>
        /// Adds the gateway tokenization specification from the setup; only the payment-data
        /// request carries it.
        /// </summary>
        private JSONObject GetCardPaymentMethod()
        {
            JSONObject cardPaymentMethod = GetBaseCardPaymentMethod();
            cardPaymentMethod.Put("tokenizationSpecification", new JSONObject(scanPayGoSetup.GooglePayGatewayJson));

            return cardPaymentMethod;
        }

        private PaymentsClient CreatePaymentsClient(Android.App.Activity activity)
        {
            // The client always targets the Google Pay test environment.
            Android.Gms.Wallet.WalletClass.WalletOptions walletOptions = new Android.Gms.Wallet.WalletClass.WalletOptions.Builder()
              .SetEnvironment(WalletConstants.EnvironmentTest)
              .Build();
            return WalletClass.GetPaymentsClient(activity, walletOptions);
        }

        /// <summary>
        /// Any exception while building, such as malformed JSON in the setup, gives null instead of
        /// propagating.
        /// </summary>
        private JSONObject GetIsReadyToPayRequest()
        {
            try
            {
                JSONObject isReadyToPayRequest = GetBaseRequest();
                isReadyToPayRequest.Put("allowedPaymentMethods", new JSONArray().Put(GetBaseCardPaymentMethod()));

                return isReadyToPayRequest;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The price string is passed as is, and its status is FINAL. The immediate-purchase
        /// checkout option goes with that final total.
        /// </summary>
        private JSONObject GetTransactionInfo(string price, String countryCode, String currencyCode)
        {
            JSONObject transactionInfo = new JSONObject();
            transactionInfo.Put("totalPrice", price);
            transactionInfo.Put("totalPriceStatus", "FINAL");
            transactionInfo.Put("countryCode", countryCode);
            transactionInfo.Put("currencyCode", currencyCode);
            transactionInfo.Put("checkoutOption", "COMPLETE_IMMEDIATE_PURCHASE");

            return transactionInfo;
        }

        /// <summary>
        /// Returns null if building fails, for example when Init was not called or the setup JSON
        /// is malformed.
        /// </summary>
        private JSONObject GetPaymentDataRequest(string price, String countryCode, String currencyCode)
        {
            try
            {
                JSONObject pDataRequest = GetBaseRequest();
                pDataRequest.Put("allowedPaymentMethods", new JSONArray().Put(GetCardPaymentMethod()));
                pDataRequest.Put("transactionInfo", GetTransactionInfo(price, countryCode, currencyCode));
                pDataRequest.Put("merchantInfo", new JSONObject().Put("merchantName", scanPayGoSetup.GooglePayMerchantName));
                pDataRequest.Put("shippingAddressRequired", false);

                JSONObject shippingAddressParameters = new JSONObject();
                shippingAddressParameters.Put("phoneNumberRequired", false);
                pDataRequest.Put("shippingAddressParameters", shippingAddressParameters);

                return pDataRequest;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false when the current activity is not MainActivity, and otherwise asks Play
        /// Services whether card or tokenized-card payment is possible.
        /// </summary>
        public async Task<bool> IsAvailable()
        {
            if (Platform.CurrentActivity is MainActivity activity)
            {
                PaymentsClient paymentsClient = CreatePaymentsClient(activity);
                IsReadyToPayRequest request = IsReadyToPayRequest.NewBuilder()
                  .AddAllowedPaymentMethod(WalletConstants.PaymentMethodCard)
                  .AddAllowedPaymentMethod(WalletConstants.PaymentMethodTokenizedCard)
                  .Build();
                if (await paymentsClient.IsReadyToPayAsync(request) == Java.Lang.Boolean.True)
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Does nothing when the current activity is not MainActivity.
        /// </summary>
        public void MakePayment(decimal price)
        {
            if (Platform.CurrentActivity is MainActivity activity)
            {
                PaymentsClient paymentsClient = CreatePaymentsClient(activity);

                // F2 with the invariant culture always gives two decimals and a dot, so 12.5m
                // becomes "12.50" whatever the device locale is.
                activity.MakeGooglePayment(this, paymentsClient, GetPaymentDataRequest(price.ToString("F2", CultureInfo.InvariantCulture), scanPayGoSetup.PlatformPaymentCountryCode, scanPayGoSetup.PlatformPaymentCurrencyCode).ToString());
            }
        }

        /// <summary>
        /// Walks paymentMethodData to reach the token, the card info and the billing address. Any
        /// missing key makes GetJSONObject or GetString throw JSONException, and then
        /// OnPaymentSuccessful is not raised.
        /// </summary>
        public void ProcessPaymentSuccess(Android.Gms.Wallet.PaymentData paymentData)
        {
            JSONObject paymentMethodData = new JSONObject(paymentData.ToJson()).GetJSONObject("paymentMethodData");
            JSONObject tokenizationData = paymentMethodData.GetJSONObject("tokenizationData");
            JSONObject cardInfo = paymentMethodData.GetJSONObject("info");
            JSONObject billingAddress = cardInfo.GetJSONObject("billingAddress");

            string tokenObj;
            // When the gateway JSON mentions braintree, the token is itself JSON, and the nonce is
            // taken from the first androidPayCards entry; otherwise the raw token string is used.
            if (scanPayGoSetup.GooglePayGatewayJson.Contains("braintree"))
            {
                tokenObj = new JSONObject(tokenizationData.GetString("token")).GetJSONArray("androidPayCards").GetJSONObject(0).GetString("nonce");
            }
            else
            {
                tokenObj = tokenizationData.GetString("token");
            }

            var paymentSuccessEventArgs = new OnPaymentSuccessEventArgs
            {
                Token = tokenObj,
                CardNetwork = cardInfo.GetString("cardNetwork"),
                CardDetails = cardInfo.GetString("cardDetails"),
                Name = billingAddress.GetString("name"),
                BillingAddress = new Address
                {
                    Address1 = billingAddress.GetString("address1"),
                    Address2 = billingAddress.GetString("address2"),
                    City = billingAddress.GetString("locality"),
                    Country = billingAddress.GetString("countryCode"),
                    PostCode = billingAddress.GetString("postalCode")
                },
                Type = OnPaymentSuccessEventArgs.PaymentType.GooglePay
            };

            OnPaymentSuccessful?.Invoke(this, paymentSuccessEventArgs);
        }

        public void ProcessPaymentError(int errorCode)
        {
            // The numeric code is only embedded in the text; for example, 8 gives "Error code 8".
            OnTokenizationError?.Invoke(this, $"Error code {errorCode}");
        }

        public void ProcessPaymentCancelled()
        {
            OnTokenizationCancelled?.Invoke(this, EventArgs.Empty);
        }
    }
}
