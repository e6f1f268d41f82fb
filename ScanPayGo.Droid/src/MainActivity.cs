/*
 * Hosts the Xamarin.Forms app as the single portrait launcher activity. OnCreate records the
 * device type, then initialises the UI, imaging, maps, fingerprint and social plugins before
 * loading App. Permission, new-intent and back-button callbacks are forwarded to the plugins that
 * need them. Google Pay and the Google and Facebook login services attach themselves through
 * MakeGooglePayment and the two setters, and OnActivityResult routes returning results to them by
 * request code.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Wallet;
using Android.OS;
using Android.Runtime;
using Com.Braintreepayments.Api;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Forms.Platform;
using Plugin.Fingerprint;
using Rg.Plugins.Popup;
using ScanPayGo.Droid.Login;
using ScanPayGo.Droid.Payment;
using ScanPayGo.Extensions.Rod;
using System.Runtime.Versioning;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XF.Material.Droid;

namespace ScanPayGo.Droid
{
    [Activity(Label = "ScanPayGo", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Request code sent with the location prompt; the result is passed to Xamarin.Essentials,
        /// the base class and Shiny without being checked here.
        /// </summary>
        const int RequestLocationId = 0;
        readonly string[] LocationPermissions =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation
        };
        /// <summary>
        /// Request codes separate activity results in OnActivityResult, so they must differ from
        /// each other and from codes used by other handlers that receive the same results; the
        /// login code is public so code outside this class can use it.
        /// </summary>
        const int GooglePayRequestCode = 751;
        public const int GoogleLoginRequestCode = 753;
        /// <summary>
        /// Set only through MakeGooglePayment and the setters below; these are the targets that
        /// OnActivityResult routes results to.
        /// </summary>
        private GooglePayPaymentService googlePayPaymentService;
        private AndroidGoogleLoginService googleLoginService;
        private AndroidFacebookLoginService facebookLoginService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Both layouts must be assigned before base.OnCreate, which inflates them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            string device = Android.OS.Build.Device;
            string model = Android.OS.Build.Model;
            // The device type is set before any Forms or App initialisation, so shared code sees
            // it from the start.
            if (RodDeviceHelper.IsRodDevice(device, model))
            {
                MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoAppData.DeviceType = MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils.ScanPayGoDeviceType.Rod;
            }
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Forms flags must be set before Forms.Init to enable the experimental IndicatorView.
            Forms.SetFlags("IndicatorView_Experimental");

            // Disables all FFImageLoading verbose logging categories.
            var config = new Configuration
            {
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = false
            };
            ImageService.Instance.Initialize(config);

            Popup.Init(this);
            Forms.Init(this, savedInstanceState);
            Material.Init(this, savedInstanceState);

            Xamarin.FormsMaps.Init(this, savedInstanceState);
            TouchEffect.Android.TouchEffectPreserver.Preserve();
            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();
            // The fingerprint plugin gets its current activity through this callback, which always
            // returns this activity.
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            LoadApplication(new App());
            FacebookSdk.SdkInitialize(ApplicationContext);
            Shiny.AndroidHooks.ShinyOnCreate(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runtime permissions exist only from API 23 (M); earlier versions grant them at
            // install. Only fine location is checked, so the prompt for both permissions repeats
            // on each OnStart while fine location is not granted.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M
                &&
                CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                RequestPermissions(LocationPermissions, RequestLocationId);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Shiny.AndroidHooks.ShinyOnRequestPermissionsResult(this, requestCode, permissions, grantResults);

        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            // Braintree and PayCards receive every result whatever its request code; the Facebook
            // call is skipped until a Facebook service has been set.
            base.OnActivityResult(requestCode, resultCode, data);
            AndroidBraintreePaymentService.OnActivityResult(requestCode, resultCode, data);

            Plugin.PayCards.PayCardsRecognizerService.OnActivityResult(requestCode, resultCode, data);
            facebookLoginService?.CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);

            // Google Pay outcomes go to the service stored by MakeGooglePayment; result codes
            // other than these three are ignored. AutoResolveHelper.ResultError is an int, so it
            // is cast to Result to be used as a case label.
            if (requestCode == GooglePayRequestCode)
            {
                switch (resultCode)
                {
                    case Result.Ok:
                        PaymentData paymentData = PaymentData.GetFromIntent(data);
                        googlePayPaymentService.ProcessPaymentSuccess(paymentData);
                        break;

                    case Result.Canceled:
                        googlePayPaymentService.ProcessPaymentCancelled();
                        break;

                    case (Result)AutoResolveHelper.ResultError:
                        var status = AutoResolveHelper.GetStatusFromIntent(data);
                        googlePayPaymentService.ProcessPaymentError(status.StatusCode);
                        break;
                }
            }

            // The login response is passed on whatever the result code, including cancellation.
            if (requestCode == GoogleLoginRequestCode)
            {
                googleLoginService.HandleLoginResponse(data);
            }

        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
            Shiny.AndroidHooks.ShinyOnNewIntent(this, intent);
        }
        public override void OnBackPressed()
        {
            // The popup plugin handles back first, and base.OnBackPressed is passed as its
            // fallback.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        /// <summary>
        /// The service is stored before launching so OnActivityResult can reach it; if the JSON
        /// yields no request, nothing is launched and the service gets no callback. ResolveTask
        /// shows the Google Pay sheet and returns its outcome under GooglePayRequestCode.
        /// </summary>
        public void MakeGooglePayment(GooglePayPaymentService googlePayPaymentService, PaymentsClient client, string json)
        {
            this.googlePayPaymentService = googlePayPaymentService;
            var request = PaymentDataRequest.FromJson(json);
            if (request != null)
            {
                AutoResolveHelper.ResolveTask(client.LoadPaymentData(request), this, GooglePayRequestCode);
            }
        }

        public void SetGoogleLoginService(AndroidGoogleLoginService googleLoginService)
        {
            this.googleLoginService = googleLoginService;
        }

        public void SetFacebookLoginService(AndroidFacebookLoginService facebookLoginService)
        {
            this.facebookLoginService = facebookLoginService;
        }

    }
}
