using System.IO;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Host;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScanPayGo.Tests
{
    /// <summary>
    /// The app started in the headless host against the commerce service, as a user works it.
    /// </summary>
    public abstract class AppTests : IClassFixture<CommerceServiceFixture>
    {
        protected readonly CommerceServiceFixture service;

        protected AppTests(CommerceServiceFixture service)
        {
            this.service = service;
        }

        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "spg-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Starts the app (beside Kringlan unless told otherwise) with the walkthrough and the
        /// terms already done, on its home page.
        /// </summary>
        protected Phone StartAtHome(string data = null, string location = "64.13,-21.90", string device = null)
        {
            var phone = Phone.Start(service.Url, data ?? NewDataFolder(), location, device);
            phone.Do("tap Next");
            phone.Do("tap Next");
            phone.Do("tap Next");
            for (var i = 0; i < 2; i++)
            {
                phone.Do("tap CheckBoxChecked");
                phone.Do("tap continue");
            }
            return phone;
        }

        /// <summary>
        /// On the payment page's card choice: adds a new card and pays with it.
        /// </summary>
        protected static Phone PayWithNewCard(Phone phone, string number, bool remember = false)
        {
            phone.Do("tap \"Add Card\"");
            phone.Do("type MyCardNumber " + number);
            phone.Do("type MyCardNumberExpirationDate 1230");
            phone.Do("type MyCardNumberCvv 123");
            if (remember)
                phone.Do("tap SaveCardCheckBox");
            phone.Do("tap Ok");
            return phone;
        }

        /// <summary>
        /// Lets the app run until its screen is the page with the title (the simulated card
        /// payment takes three seconds, the till is asked every second), at most ten seconds.
        /// </summary>
        protected static string WaitFor(Phone phone, string title)
        {
            WaitUntil(phone, () => phone.Show().StartsWith("== " + title));
            return phone.Show();
        }

        /// <summary>
        /// Lets the app run until the condition holds, at most ten seconds.
        /// </summary>
        protected static void WaitUntil(Phone phone, System.Func<bool> done)
        {
            for (var i = 0; i < 40 && !done(); i++)
                phone.Do("wait 250");
        }

        protected static Phone LogIn(Phone phone, string user, string password)
        {
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"Sign in\"");
            phone.Do("type UserField " + user);
            phone.Do("type PasswordField " + password);
            phone.Do("tap Log-In");
            return phone;
        }

        /// <summary>
        /// A member made on the service, with the password "pw"; gives its card number.
        /// </summary>
        protected string NewMember(string name)
        {
            service.UseService();
            var contact = new MemberContactService().CreateMemberContactAsync(new MemberRepository(),
                new MemberContact { UserName = name, Email = name + "@example.com", Password = "pw", Name = name }).Result;
            return contact.Cards[0].Id;
        }

        /// <summary>
        /// From now on the app's calls reach no service, as when the network is gone.
        /// </summary>
        protected void ServiceDown()
        {
            service.UseService(CommerceServiceFixture.DeadUrl());
        }

        /// <summary>
        /// Whether a camera scanner on the page in front is open.
        /// </summary>
        protected static bool CameraOpen()
        {
            var front = HeadlessPlatform.VisiblePages().Last();
            return ZXing.Net.Mobile.Forms.ZXingScannerView.ScanningViews.Any(view =>
            {
                for (Element element = view; element != null; element = element.Parent)
                {
                    if (element == front)
                        return true;
                }
                return false;
            });
        }
    }

    public class StartTests : AppTests
    {
        public StartTests(CommerceServiceFixture service) : base(service)
        {
        }

        [Fact]
        public void AppStartsOnItsFirstPageWhenNoServiceAnswers()
        {
            var phone = Phone.Start(CommerceServiceFixture.DeadUrl(), NewDataFolder());
            var screen = phone.Show();
            Assert.StartsWith("== WelcomePage", screen);
            Assert.Contains("button: Next", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void FirstRunGoesThroughWalkthroughAndTermsToHomeAndLaterStraightHome()
        {
            var data = NewDataFolder();
            var phone = Phone.Start(service.Url, data, "64.13,-21.90");
            Assert.Contains("Introducing ScanPayGo", phone.Show());
            phone.Do("tap Next");
            phone.Do("tap Next");
            phone.Do("tap Next");
            var screen = phone.Show();
            Assert.Contains("label: Terms and Conditions", screen);
            Assert.Contains("web: " + service.Address + "/terms.html", screen);
            Assert.False(HeadlessPlatform.VisiblePages().Last().FindByName<VisualElement>("LoadingView").IsVisible);
            phone.Do("tap continue");
            Assert.Contains("label: Terms and Conditions", phone.Show());
            phone.Do("tap CheckBoxChecked");
            phone.Do("tap continue");
            Assert.Contains("label: Privacy policy", phone.Show());
            phone.Do("tap CheckBoxChecked");
            phone.Do("tap continue");
            Assert.Contains("tabs: [Shop] | Items | More Info On Item", phone.Show());

            phone = Phone.Start(service.Url, data, "64.13,-21.90");
            Assert.Contains("tabs: [Shop] | Items | More Info On Item", phone.Show());
            Assert.Empty(phone.Errors);
        }
    }
}
