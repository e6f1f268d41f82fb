using System.Linq;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Droid.Login;
using ScanPayGo.Droid.Payment;
using ScanPayGo.Droid.Utils;
using ScanPayGo.Host;
using ScanPayGo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The Android head: the boot through MainApplication and MainActivity, the platform
    /// services it gives the shared code, Google and Facebook sign-in, and Google Pay.
    /// </summary>
    public class AndroidTests : AppTests
    {
        public AndroidTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// A finger on the social sign-in button of the page on screen: the host's tap does not
        /// reach these buttons, which show no text and have no name.
        /// </summary>
        private static void TapSignInButton<T>(Phone phone) where T : VisualElement
        {
            var button = HeadlessPlatform.VisiblePages().Last().Descendants().OfType<T>().FirstOrDefault();
            Assert.True(button != null, phone.Show());
            HeadlessPlatform.Dispatcher.Run(() => HeadlessPlatform.Click(button));
            phone.Do("wait 100");
        }

        private static Phone OpenSignIn(Phone phone)
        {
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            return phone;
        }

        [Fact]
        public void GoogleSignInOfANewAccountSignsUpAndTheNextTimeLogsStraightIn()
        {
            var phone = OpenSignIn(StartAtHome());
            TapSignInButton<GoogleLoginButton>(phone);
            Assert.Contains("request: Google sign-in", phone.Show());
            phone.Do("answer gudrun@example.com");
            Assert.Contains("alert: No user found", phone.Show());
            phone.Do("answer Yes");
            var screen = phone.Show();
            Assert.StartsWith("== SocialLoginInfoPage", screen);
            Assert.Contains("entry CreateAccountName [Name]: gudrun", screen);
            Assert.Contains("entry CreateAccountEmail [Email Address]: gudrun@example.com", screen);

            phone.Do("tap \"Create Account\"");
            phone.Do("tap \"More Info On Item\"");
            Assert.Contains("tap: gudrun", phone.Show());
            phone.Do("tap \"Log Out\"");

            OpenSignIn(phone);
            TapSignInButton<GoogleLoginButton>(phone);
            phone.Do("answer gudrun@example.com");
            phone.Do("tap \"More Info On Item\"");
            screen = phone.Show();
            Assert.Contains("tabs: Shop | Lists | Items | [More Info On Item]", screen);
            Assert.Contains("tap: gudrun", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void FacebookLogInOfANewAccountOffersSignUpAndCancelledSignInsLeaveTheUserOut()
        {
            var phone = OpenSignIn(StartAtHome());
            TapSignInButton<FacebookLoginButton>(phone);
            Assert.Contains("request: Facebook log-in", phone.Show());
            phone.Do("answer siggi@example.com");
            Assert.Contains("alert: No user found", phone.Show());
            phone.Do("answer No");
            Assert.StartsWith("== SelectLoginPage", phone.Show());

            TapSignInButton<GoogleLoginButton>(phone);
            phone.Do("answer cancel");
            TapSignInButton<FacebookLoginButton>(phone);
            phone.Do("answer cancel");
            var screen = phone.Show();
            Assert.StartsWith("== SelectLoginPage", screen);
            Assert.DoesNotContain("alert:", screen);
            Assert.DoesNotContain("request:", screen);
            phone.Do("back");
            Assert.Contains("button: Log In", phone.Show());
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void TheBootThroughMainActivityGivesTheSharedCodeItsPlatformServicesAndRenderers()
        {
            Phone.Start(service.Url, NewDataFolder());
            Assert.IsType<ScanPayGo.Droid.MainActivity>(Xamarin.Essentials.Platform.CurrentActivity);
            Assert.IsType<AndroidBraintreePaymentService>(DependencyService.Get<IBraintreePaymentService>());
            Assert.IsType<GooglePayPaymentService>(DependencyService.Get<IPlatformPayment>());
            Assert.IsType<AndroidGoogleLoginService>(DependencyService.Get<IGoogleLoginService>());
            Assert.IsType<AndroidFacebookLoginService>(DependencyService.Get<IFacebookLoginService>());
            Assert.IsType<AndroidNotificationReceiver>(DependencyService.Get<INotificationReceiver>());
            Assert.Equal(typeof(AndroidGoogleLoginButton), Registrar.Registered.GetHandlerType(typeof(GoogleLoginButton)));
            Assert.Equal(typeof(AndroidFacebookLoginButton), Registrar.Registered.GetHandlerType(typeof(FacebookLoginButton)));
        }

        [Fact]
        public void GooglePayAndBraintreeSheetsClosedWithoutPayingReachTheCancelPaths()
        {
            var phone = Phone.Start(service.Url, NewDataFolder());
            var googlePay = DependencyService.Get<IPlatformPayment>();
            googlePay.Init(new ScanPayGoSetup
            {
                GooglePayAllowedAuthMethodsJson = "[\"PAN_ONLY\",\"CRYPTOGRAM_3DS\"]",
                GooglePayAllowedCardNetworksJson = "[\"VISA\",\"MASTERCARD\"]",
                GooglePayGatewayJson = "{\"type\":\"PAYMENT_GATEWAY\",\"parameters\":{\"gateway\":\"example\"}}",
                GooglePayMerchantName = "ScanPayGo",
                PlatformPaymentCountryCode = "IS",
                PlatformPaymentCurrencyCode = "ISK"
            });
            var cancelled = 0;
            var failed = 0;
            var paid = 0;
            googlePay.OnTokenizationCancelled += (sender, e) => cancelled++;
            googlePay.OnTokenizationError += (sender, e) => failed++;
            googlePay.OnPaymentSuccessful += (sender, e) => paid++;
            HeadlessPlatform.Dispatcher.Run(() => googlePay.MakePayment(229m));
            phone.Do("wait 100");
            Assert.Equal((1, 0, 0), (cancelled, failed, paid));

            var dropIn = DependencyService.Get<IBraintreePaymentService>().ShowDropUI("token", 229, "merchant", 1234);
            phone.Do("wait 100");
            Assert.True(dropIn.IsCanceled);
            Assert.Empty(phone.Errors);
        }
    }
}
