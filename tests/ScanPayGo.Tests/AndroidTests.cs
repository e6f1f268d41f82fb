/*
 * Runs the Android head on the headless host. For the Google and Facebook buttons, the host shows
 * a request line that the test answers with an email address or with cancel. After Phone.Start,
 * the test checks what the boot registered with DependencyService and with the renderer Registrar.
 * It also opens a Braintree sheet that is closed without paying. OpenSignIn is the shared path
 * from home to the choice of sign-in.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Login;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Droid.Login;
using ScanPayGo.Droid.Payment;
using ScanPayGo.Droid.Utils;
using ScanPayGo.Host;
using ScanPayGo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The Android head: the boot through MainApplication and MainActivity, the platform
    /// services it gives the shared code, Google and Facebook sign-in, and the Braintree sheet.
    /// </summary>
    public class AndroidTests : AppTests
    {
        public AndroidTests(CommerceServiceFixture service) : base(service)
        {
        }

        /// <summary>
        /// Gives back the same phone so that calls can be chained.
        /// </summary>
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
            phone.Do("tap GoogleLoginButton");
            Assert.Contains("request: Google sign-in", phone.Show());
            // This address has no account yet, so the app offers to sign up. After Yes, the name
            // field holds the part of the address before the @.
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

            // The second sign-in with the same address finds the account and logs in with no alert
            // to answer.
            OpenSignIn(phone);
            phone.Do("tap GoogleLoginButton");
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
            phone.Do("tap FacebookLoginButton");
            Assert.Contains("request: Facebook log-in", phone.Show());
            phone.Do("answer siggi@example.com");
            Assert.Contains("alert: No user found", phone.Show());
            // Declining the sign-up leaves the user on the SelectLoginPage.
            phone.Do("answer No");
            Assert.StartsWith("== SelectLoginPage", phone.Show());

            phone.Do("tap GoogleLoginButton");
            // Cancelling either provider leaves no alert and no open request behind.
            phone.Do("answer cancel");
            phone.Do("tap FacebookLoginButton");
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
            // Only the boot runs here. Each assert reads a registration made while MainApplication
            // and MainActivity started.
            Phone.Start(service.Url, NewDataFolder());
            Assert.IsType<ScanPayGo.Droid.MainActivity>(Xamarin.Essentials.Platform.CurrentActivity);
            Assert.IsType<AndroidBraintreePaymentService>(DependencyService.Get<IBraintreePaymentService>());
            Assert.IsType<GooglePayPaymentService>(DependencyService.Get<IPlatformPayment>());
            Assert.IsType<AndroidGoogleLoginService>(DependencyService.Get<IGoogleLoginService>());
            Assert.IsType<AndroidFacebookLoginService>(DependencyService.Get<IFacebookLoginService>());
            Assert.IsType<AndroidNotificationReceiver>(DependencyService.Get<INotificationReceiver>());
            // The shared login buttons are drawn by the Android renderers registered for them.
            Assert.Equal(typeof(AndroidGoogleLoginButton), Registrar.Registered.GetHandlerType(typeof(GoogleLoginButton)));
            Assert.Equal(typeof(AndroidFacebookLoginButton), Registrar.Registered.GetHandlerType(typeof(FacebookLoginButton)));
        }

        [Fact]
        public void BraintreeSheetClosedWithoutPayingIsCancelled()
        {
            var phone = Phone.Start(service.Url, NewDataFolder());
            // The test gives the sheet no answer. After the short wait, the task it returned has
            // ended as cancelled and no error was logged.
            var dropIn = DependencyService.Get<IBraintreePaymentService>().ShowDropUI("token", 229, "merchant", 1234);
            phone.Do("wait 100");
            Assert.True(dropIn.IsCanceled);
            Assert.Empty(phone.Errors);
        }
    }
}
