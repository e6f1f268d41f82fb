using ScanPayGo.Host;
using Xunit;

namespace ScanPayGo.Tests
{
    public class AccountTests : StartTests
    {
        public AccountTests(CommerceServiceFixture service) : base(service)
        {
        }

        [Fact]
        public void LogInWithAWrongThenTheRightPasswordThenLogOut()
        {
            var phone = LogIn(StartAtHome(), "tom", "wrong");
            Assert.Contains("label: Username or password is incorrect", phone.Show());
            phone.Do("answer Ok");
            Assert.DoesNotContain("popup:", phone.Show());

            phone.Do("type PasswordField secret");
            phone.Do("tap Log-In");
            phone.Do("tap \"More Info On Item\"");
            var screen = phone.Show();
            Assert.Contains("tabs: Shop | Lists | Items | [More Info On Item]", screen);
            Assert.Contains("tap: Tom Jonsson", screen);

            phone.Do("tap \"Log Out\"");
            screen = phone.Show();
            Assert.Contains("button: Log In", screen);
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
            phone.Do("tap \"Continue as guest\"");
            Assert.Contains("tabs: Shop | Items | [More Info On Item]", phone.Show());
        }
    }
}
