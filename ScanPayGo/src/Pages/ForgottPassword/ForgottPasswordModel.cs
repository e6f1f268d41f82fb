/*
 * Backs the forgotten-password screen, whose view binds Username and IsLoading. SendCode checks
 * that the username is not empty, alerting the user if it is, and then calls the member contact
 * service. IsLoading is set for the whole call and cleared in finally, so it resets after success,
 * a failed check or an exception. SendCode returns true only when the service call completes
 * without throwing.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Pages.Base;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ForgottPassword
{
    class ForgottPasswordModel : BaseModel
    {

        #region Controls
        /// <summary>
        /// Assigning this field directly skips the change notification that the Username setter
        /// raises.
        /// </summary>
        public string userName;
        #endregion
        private bool isLoading;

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
        public string Username { get { return userName; } set { userName = value; NotifyPropertyChanged("Username"); } }

        #region OmniServices
        public async Task<bool> SendCode()
        {
            MemberContactService loyMemberContactService = new MemberContactService();
            IsLoading = true;
            try
            {
                if (await ValidateAsync(this.Username))
                {
                    await loyMemberContactService.SPGPasswordAsync(new MemberRepository(), Username, "", "");
                    return true;
                }
                return false;
            }
            catch (Exception exception)
            {
                // Any exception from the check or the service shows a localized alert and turns
                // into a false result instead of propagating.
                HandleUiException(exception, Strings.AppResources.ResourceManager.GetString("Error_Title"), Strings.AppResources.ResourceManager.GetString("Error_ForgottPasswordMessage"));
                return false;
            }
            finally
            {
                IsLoading = false;
            }
        }
        #endregion

        #region Validate
        private async Task<bool> ValidateAsync(string username)
        {

            // Only null or "" fail here, so a whitespace-only username passes to the service.
            if (string.IsNullOrEmpty(username))
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Strings.AppResources.ResourceManager.GetString("ErrorMessage_Username"), Strings.AppResources.ResourceManager.GetString("ErrorMessage_Username_Empty"), Strings.AppResources.ResourceManager.GetString("Ok"));
                return false;
            }


            return true;
        }
        #endregion
    }
}
