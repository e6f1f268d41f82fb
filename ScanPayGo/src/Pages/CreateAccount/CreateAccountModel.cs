/*
 * View model for an account-creation screen. Its properties raise change notifications through
 * BaseModel's NotifyPropertyChanged so the page can bind to them. CreateAccountAsync first runs
 * ValidateAsync, which shows an alert for the first failing check and stops there. When every
 * check passes, it builds a MemberContact from the entered fields and sends it through
 * MemberContactService with a new MemberRepository. IsLoading is raised for the duration of that
 * call, and any exception is routed to HandleUiException.
 */
using System;
using System.Threading.Tasks;
using ScanPayGo.Pages.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using Xamarin.Forms;
using ScanPayGo.Strings;

namespace ScanPayGo.Pages.CreateAccount
{
    class CreateAccountModel : BaseModel
    {
        /// <summary>
        /// The backing fields are public, so assigning them directly changes the value without
        /// raising a property-change notification.
        /// </summary>
        public string userName;
        public string email;
        public string password;
        public string confirmPassword;
        private bool isLoading;
        public bool sendReceiptByEmail;

        public CreateAccountModel()
        {
        }

        /// <summary>
        /// Set to true only after validation passes and reset in the finally block, so a bound busy
        /// indicator clears on both success and failure.
        /// </summary>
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

        public bool SendReceiptByEmail
        {
            get
            {
                return sendReceiptByEmail;
            }
            set
            {
                sendReceiptByEmail = value;
                NotifyPropertyChanged("SendReceiptByEmail");
            }
        }

        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                NotifyPropertyChanged("Email");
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

        public string ConfirmPassword
        {
            get
            {
                return confirmPassword;
            }
            set
            {
                confirmPassword = value;
                NotifyPropertyChanged("ConfirmPassword");
            }
        }

        /// <summary>
        /// Returns true only when validation passes and the service call completes without
        /// throwing. It returns false both when validation fails, after its alert has already been
        /// shown, and when creation throws.
        /// </summary>
        public async Task<bool> CreateAccountAsync()
        {
            if (await ValidateAsync())
            {
                IsLoading = true;

                var memberContactService = new MemberContactService();
                try
                {
                    // ValidateAsync has already rejected null or empty Username and Email, so the
                    // TrimEnd calls below receive non-null strings.
                    MemberContact membercontact = new MemberContact();
                    // TrimEnd strips only trailing whitespace, so "ann " becomes "ann" while "
                    // ann" keeps its leading space. FirstName is assigned the untrimmed Username,
                    // and Password is passed exactly as typed.
                    membercontact.UserName = Username.TrimEnd();
                    membercontact.Email = Email.TrimEnd();
                    membercontact.Password = Password;
                    membercontact.FirstName = Username;
                    membercontact.Name = Username.TrimEnd();
                    // Maps the boolean toggle onto the SendEmail enum that MemberContact expects.
                    if (SendReceiptByEmail)
                    {
                        membercontact.SendReceiptByEMail = SendEmail.Yes;
                    }
                    else
                    {
                        membercontact.SendReceiptByEMail = SendEmail.No;
                    }
                    await memberContactService.CreateMemberContactAsync(new MemberRepository(), membercontact);
                    return true;
                }
                catch (Exception ex)
                {
                    // Shows the localized error title and create-account message. The method
                    // returns false, so the caller can tell this failure apart from success.
                    HandleUiException(ex, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_CreateAccountMessage"), "", null);
                    return false;
                }
                finally
                {
                    // Runs after either return inside the try block, so IsLoading is false again
                    // once the method finishes.
                    IsLoading = false;
                }
            }
            return false;
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. Each failure shows one
        /// alert on the current main page with an OK button and returns false.
        /// </summary>
        private async Task<bool> ValidateAsync()
        {
            if (string.IsNullOrEmpty(Username))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Username"), AppResources.ResourceManager.GetString("ErrorMessage_Username_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            if (string.IsNullOrEmpty(Email))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Email"), AppResources.ResourceManager.GetString("ErrorMessage_Email_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            // Runs only after the empty check, because IsValidEmail catches only FormatException.
            if (!IsValidEmail(Email))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Email"), AppResources.ResourceManager.GetString("ErrorMessage_Email_NotValid"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Password"), AppResources.ResourceManager.GetString("ErrorMessage_Password_Empty"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            // Reads the backing field, which holds the same value as Password and is non-empty at
            // this point. For example, "abcd" (4 characters) is rejected and "abcd1" (5
            // characters) passes.
            if (password.Length < 5)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Password"), AppResources.ResourceManager.GetString("ErrorMessage_Password_ToFewCharacters"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            // String inequality is an ordinal, case-sensitive comparison, so "Abc12" and "abc12"
            // are reported as not matching.
            if (Password != ConfirmPassword)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("ErrorMessage_Password"), AppResources.ResourceManager.GetString("PasswordDidNotMatch"), AppResources.ResourceManager.GetString("App_Ok"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// An address counts as valid when the MailAddress constructor accepts it without throwing.
        /// Only FormatException is turned into false, so callers need to rule out null or empty
        /// input first.
        /// </summary>
        public bool IsValidEmail(string emailaddress)
        {
            try
            {
                new System.Net.Mail.MailAddress(emailaddress);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
