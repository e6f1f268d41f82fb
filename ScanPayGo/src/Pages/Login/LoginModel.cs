/*
 * Holds the login form's state for data binding and signs a member in. Username, Password and
 * IsLoading each raise a change notification when set, so bound views refresh. Login keeps
 * IsLoading true while it asks the member contact service to log on. On success it stores the
 * member in AppData, points the basket at the member's first card and saves that card id in secure
 * storage. Failures are shown through HandleUiException and returned as false.
 */
using System;
using System.Linq;
using ScanPayGo.Utils;
using System.Threading.Tasks;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Infrastructure.Data.Sqlite.ScanPayGo.Base;
using MelriVik.Omni.Domain.Services.Base.Setting;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using FFImageLoading.Forms;

namespace ScanPayGo.Pages.Login
{
    class LoginModel : BaseModel
    {
        public string userName;
        public string password;
        private bool isLoading;

        public ImageSource ImageAsset { get; set; }

        public LoginModel()
        {
            // The logo is built once, from an image embedded in this assembly.
            ImageAsset = new EmbeddedResourceImageSource(new Uri("resource://ScanPayGo.Resources.Selsaviologo.png"));
        }

        public string Username
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                NotifyPropertyChanged("Username");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                NotifyPropertyChanged("Password");
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public async Task<bool> Login()
        {
            var service = new MemberContactService();
            // Set before the service call so the view can show progress; the finally block clears
            // it on every exit, including both returns.
            IsLoading = true;
            try
            {
                // Authenticate user
                var loginUser = await service.MemberContactLogonAsync(new MemberRepository(), Username, Password, "");

                if (loginUser != null)
                {
                    AppData.UserLoggedOn = loginUser;
                    // The basket is tied to the first card. If the card list is empty, this throws
                    // after the member is already stored, and the catch turns it into a login
                    // error and false.
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    // Saves the same first card id under the key "user_Token" so it outlasts the
                    // session.
                    await SecureStorage.SetAsync("user_Token", AppData.UserLoggedOn.Cards.FirstOrDefault()?.Id);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The title and message are looked up by resource key, so they follow the app's
                // localized strings.
                HandleUiException(ex, Strings.AppResources.ResourceManager.GetString("Error_Title"),
                    Strings.AppResources.ResourceManager.GetString("Error_LoginMessage"), "");
                return false;
            }
            finally
            {
                IsLoading = false;
            }

            // Reached when the logon returns null, meaning no member matched the credentials.
            return false;
        }

        public async Task<bool> PlatformLogin(string authenticator, string authenticationId)
        {
            return await Task.FromResult(true);
        }
    }
}
