/*
 * Drives the account flows through a Phone that starts at home: logging in by password and by
 * phone number, continuing as a guest, creating an account, resetting a password, the profile page
 * and the settings page. Each test sends text commands with Do and reads the text that Show
 * returns. In the tabs line, the tab just tapped appears in brackets. A few tests set things up
 * first without the phone, such as a member written through MemberContactService or an e-ID base
 * url pointed at a dead address. Most tests end by checking that phone.Errors stayed empty.
 */
using System.Linq;
using CommerceService;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Host;
using ScanPayGo.Pages.Login;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScanPayGo.Tests
{
    public class AccountTests : AppTests
    {
        public AccountTests(CommerceServiceFixture service) : base(service)
        {
        }

        [Fact]
        public void LogInWithAWrongThenTheRightPasswordByTheGoKeyThenLogOut()
        {
            // The first try uses a wrong password, so the error label and a popup appear;
            // answering Ok must close the popup before the second try.
            var phone = LogIn(StartAtHome(), "tom", "wrong");
            Assert.Contains("label: Username or password is incorrect", phone.Show());
            phone.Do("answer Ok");
            Assert.DoesNotContain("popup:", phone.Show());

            phone.Do("type PasswordField secret");
            // The second try logs in with the Enter key on the password field rather than the
            // Log-In button.
            phone.Do("enter PasswordField");
            phone.Do("tap \"More Info On Item\"");
            var screen = phone.Show();
            // Lists is a tab only a member gets: compare the guest tabs in
            // ContinueAsGuestLeadsHome and the check after logging out below.
            Assert.Contains("tabs: Shop | Lists | Items | [More Info On Item]", screen);
            Assert.Contains("tap: Tom Jonsson", screen);

            phone.Do("tap \"Log Out\"");
            screen = phone.Show();
            Assert.Contains("button: Log In", screen);
            // Logging out takes the Lists tab away again.
            Assert.DoesNotContain("Lists", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ContinueAsGuestLeadsHome()
        {
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"Sign in\"");
            // A guest reaches home with no Lists tab.
            phone.Do("tap \"Continue as guest\"");
            Assert.Contains("tabs: Shop | Items | [More Info On Item]", phone.Show());
        }
    
        [Fact]
        public void CreateAnAccountAndLogInWithIt()
        {
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"Sign in\"");
            phone.Do("tap \"Create account and Continue\"");
            phone.Do("type CreateAccountUsername maria");
            phone.Do("type CreateAccountEmail maria@example.com");
            phone.Do("type CreateAccountNewPassword pw123");
            phone.Do("type CreateAccountNewPasswordConfirmation pw123");
            // Creating the account does not log the user in; the app goes back to the LoginPage,
            // where the new name and password are then typed.
            phone.Do("tap \"Create me an account\"");
            Assert.StartsWith("== LoginPage", phone.Show());

            phone.Do("type UserField maria");
            phone.Do("type PasswordField pw123");
            phone.Do("tap Log-In");
            phone.Do("tap \"More Info On Item\"");
            Assert.Contains("tap: maria", phone.Show());
        }

        [Fact]
        public void ForgottenPasswordIsResetWithTheCodeSent()
        {
            service.UseService();
            // The member is created straight through the domain service before the phone starts,
            // so the test knows a username that has an email for the reset.
            new MemberContactService().CreateMemberContactAsync(new MemberRepository(), new MemberContact { UserName = "olafur", Email = "olafur@example.com", Password = "old", Name = "Olafur" }).Wait();
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"Sign in\"");
            phone.Do("tap \"Reset password\"");
            phone.Do("type ForgottPasswordUsername olafur");
            phone.Do("tap \"Send Code\"");
            Assert.StartsWith("== RESET PASSWORD", phone.Show());

            phone.Do("type ResetPasswordUsername olafur");
            // The code the app sent is read back from the test server's data for that username.
            phone.Do("type ResetPasswordCode " + CommerceServer.Data(service.App).ResetCodeOf("olafur"));
            phone.Do("type ResetPasswordNewPassword new1");
            phone.Do("type ResetPasswordConfirmation new1");
            // A correct reset leads to the LoginPage, and the new password works from there.
            phone.Do("tap \"RESET PASSWORD\"");
            Assert.StartsWith("== LoginPage", phone.Show());

            phone.Do("type UserField olafur");
            phone.Do("type PasswordField new1");
            phone.Do("tap Log-In");
            phone.Do("tap \"More Info On Item\"");
            Assert.Contains("tap: Olafur", phone.Show());
        }

        [Fact]
        public void ElectronicIdLogsInByPhoneNumber()
        {
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"User Phone Number\"");
            phone.Do("type PhoneNumber 6601234");
            phone.Do("tap Log-In");
            // The phone-number log-in finishes on its own time, so the test waits until a user is
            // logged on before going back.
            WaitUntil(phone, () => Utils.AppData.UserLoggedOn != null);
            phone.Do("back");
            phone.Do("tap \"More Info On Item\"");
            Assert.Contains("tap: Anna Sigurdardottir", phone.Show());
        }

        [Fact]
        public void ElectronicIdLogInThatTheServiceRefusesEnds()
        {
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap \"Log In\"");
            phone.Do("tap \"User Phone Number\"");
            // The page's model is kept so that IsLoading can be checked after each refused
            // attempt. A refused attempt must not leave the page loading.
            var model = (RafraenSkilrikiLoginModel)HeadlessPlatform.VisiblePages().Last().BindingContext;
            // Too short a number: the e-ID service refuses to ask the phone.
            phone.Do("type PhoneNumber 12");
            phone.Do("tap Log-In");
            Assert.False(model.IsLoading);

            // The e-ID service does not answer at all.
            ScanPayGoAppData.AppSetup.AudkenniBaseUrl = CommerceServiceFixture.DeadUrl();
            // The same page is used again, now with a valid number but with no e-ID service to
            // answer it.
            phone.Do("type PhoneNumber 6601234");
            phone.Do("tap Log-In");
            Assert.False(model.IsLoading);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void WithTheServiceGoneTheMorePageShowsTheLastPointsAndTheError()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            // The service goes down after the log-in, so the More page still shows the account
            // points it has, along with a popup for the failed refresh.
            ServiceDown();
            phone.Do("tap Shop");
            phone.Do("tap \"More Info On Item\"");
            var screen = phone.Show();
            Assert.Contains("Account Points", screen);
            Assert.Contains("popup:", screen);
            Assert.Empty(phone.Errors);
        }

        [Fact]
        public void ProfileShowsTheMemberAndLogsOut()
        {
            var phone = LogIn(StartAtHome(), "tom", "secret");
            phone.Do("tap \"More Info On Item\"");
            // Tapping the member's name on the More page opens the profile.
            phone.Do("tap \"Tom Jonsson\"");
            var screen = phone.Show();
            Assert.StartsWith("== ProfilePage", screen);
            Assert.Contains("label: tom@example.com", screen);

            phone.Do("tap \"Log Out\"");
            Assert.Contains("button: Log In", phone.Show());
        }

        [Fact]
        public void SettingsPingTheServiceTheLogListsItsErrorsAndSaveStartsAgain()
        {
            var phone = StartAtHome();
            phone.Do("tap \"More Info On Item\"");
            phone.Do("tap Settings");
            // The wait lets the settings page fill in the Server Url before the screen is read.
            phone.Do("wait 1500");
            Assert.Contains("[Server Url:]: " + service.Url, phone.Show());
            phone.Do("tap Ping");
            Assert.Contains("alert:  / PONG", phone.Show());
            phone.Do("answer Ok");

            // A ping to an address that does not answer fails. The Logs page then lists the
            // failure.
            phone.Do("type \"Server Url:\" " + CommerceServiceFixture.DeadUrl());
            phone.Do("tap Ping");
            phone.Do("wait 1000");
            phone.Do("answer Ok");
            phone.Do("tap Logs");
            Assert.Contains("could not be reached", phone.Show());

            phone.Do("back");
            phone.Do("type \"Server Url:\" " + service.Url);
            // Saving a working url starts the app again at the WelcomePage. Three Next taps lead
            // to home with Shop selected.
            phone.Do("tap Save");
            Assert.StartsWith("== WelcomePage", phone.Show());
            phone.Do("tap Next");
            phone.Do("tap Next");
            phone.Do("tap Next");
            Assert.Contains("tabs: [Shop] | Items | More Info On Item", phone.Show());
        }
    }
}
