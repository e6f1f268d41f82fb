using System.IO;
using ScanPayGo.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScanPayGo.Tests
{
    public class StartTests
    {
        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "spg-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void AppStartsOnItsFirstPageAndShowsAnErrorWhenNoServiceAnswers()
        {
            var phone = Phone.Start(CommerceServiceFixture.DeadUrl(), NewDataFolder());
            var screen = phone.Show();
            Assert.Contains("entry UserField [Username]:", screen);
            Assert.Contains("button: Log-In", screen);
            Assert.Contains("tap: Continue as guest", screen);

            phone.Do("type UserField tom");
            phone.Do("type PasswordField secret");
            Assert.Contains("entry PasswordField [Password]: ******", phone.Show());
            phone.Do("tap Log-In");
            screen = phone.Show();
            Assert.Contains("popup:", screen);
            Assert.Contains("label: Logging in", screen);

            phone.Do("answer Ok");
            Assert.DoesNotContain("popup:", phone.Show());
            Assert.Empty(phone.Errors);
        }
    }
}
