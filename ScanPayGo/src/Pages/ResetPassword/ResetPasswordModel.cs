/*
 * Holds the user name, reset code and new password typed on a reset-password page, raising change
 * notifications so bound views update, and submits the reset. ResetPassword sets IsLoading for the
 * whole call and runs ValidateAsync, which shows an alert for the first empty or mismatched field.
 * Only if validation passes does it send the user name, code and new password to SPGPasswordAsync
 * on a new MemberContactService with a new MemberRepository. Any exception is passed to
 * HandleUiException with localized title and message, and false is returned.
 */
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Pages.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using AppResources = ScanPayGo.Strings.AppResources;

namespace ScanPayGo.Pages.ResetPassword
{
    class ResetPasswordModel : BaseModel
    {
        /// <summary>
        /// Writing these fields directly skips the change notification that the matching properties
        /// raise.
        /// </summary>
        public string userName;
        public string resetCode;
        public string newPassword;
        public string confirmPassword;
        /// <summary>
        /// Backs IsLoading, which stays true only while ResetPassword runs.
        /// </summary>
        private bool isLoading;

        public ResetPasswordModel()
        {
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public string Username
        {
            get { return userName; }
            set
            {
                userName = value;
                NotifyPropertyChanged("Username");
            }
        }

        public string ResetCode
        {
            get { return resetCode; }
            set
            {
                resetCode = value;
                NotifyPropertyChanged("ResetCode");
            }
        }

        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                newPassword = value;
                NotifyPropertyChanged("NewPassword");
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                confirmPassword = value;
                NotifyPropertyChanged("ConfirmPassword");
            }
        }

        public async Task<bool> ResetPassword()
        {
            var memberContactService = new MemberContactService();
            try
            {
                // Set before validation, so IsLoading is already true while a validation alert is
                // shown.
                IsLoading = true;

                if (await ValidateAsync(Username, ResetCode, NewPassword, ConfirmPassword))
                {
                    // The service's result is discarded, so true here only means the call finished
                    // without throwing.
                    _ = await memberContactService.SPGPasswordAsync(new MemberRepository(), Username, ResetCode, NewPassword);
                    return true;

                }
                return false;
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ResettingPasswordMessage"));
                return false;
            }
            finally
            {
                // Runs on every exit path (success, failed validation or exception), so the
                // loading state cannot stay stuck on.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and return at the first failure, so one attempt shows at
        /// most one alert.
        /// </summary>
        private async Task<bool> ValidateAsync(string username, string resetCode, string newPassword, string newPasswordConfirm)
        {
            if (String.IsNullOrEmpty(username))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Username"), AppResources.ResourceManager.GetString("ErrorMessage_Username_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            if (String.IsNullOrEmpty(resetCode))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_ResetCode"), AppResources.ResourceManager.GetString("ErrorMessage_ResetCode_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            if (String.IsNullOrEmpty(newPassword))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_NewPassword"), AppResources.ResourceManager.GetString("ErrorMessage_NewPassword_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            // Uses an ordinal string comparison, so "abc" and "abc " do not match. The
            // confirmation has no separate empty check: newPassword is already known to be
            // non-empty here, so an empty confirmation fails as a mismatch.
            if (newPassword != newPasswordConfirm)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("LoginPage_Password"), AppResources.ResourceManager.GetString("PasswordDidNotMatch"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            return true;
        }
    }
}
