/*
 * Backs a sign-up step after a social login. Bindable properties hold the authenticator, user id,
 * email, name, phone number and receipt choice, and each setter raises a change notification.
 * CreateAccount checks the trimmed email and name, then builds a member contact from these
 * properties. It sends the contact through the service and repository created in the constructor.
 * On success it stores the new member and its first card in shared app data and in secure storage.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.Login
{
    public class SocialLoginInfoModel : BaseModel
    {        
        private MemberContactService memberContactService;
        private MemberRepository memberRepository;

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading; 
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        private string authenticator;
        public string Authenticator
        {
            get => authenticator;
            set
            {
                authenticator = value;
                NotifyPropertyChanged("Authenticator");
            }
        }
        private string userId;
        public string UserId
        {
            get => userId;
            set
            {
                userId = value;
                NotifyPropertyChanged("UserId");
            }
        }

        private string email;
        public string Email
        {
            get => email;
            set
            {
                email = value;
                NotifyPropertyChanged("Email");
            }
        }

        private string name;
        public string Name
        {
            get => name;
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private bool sendReceiptByEmail;
        public bool SendReceiptByEmail
        {
            get => sendReceiptByEmail;
            set
            {
                sendReceiptByEmail = value;
                NotifyPropertyChanged("SendReceiptByEmail");
            }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                phoneNumber = value;
                NotifyPropertyChanged("PhoneNumber");
            }
        }

        public SocialLoginInfoModel()
        {
            memberContactService = new MemberContactService();
            memberRepository = new MemberRepository();
            // Email receipts default to on, so an account created without changing this setting
            // asks for them.
            SendReceiptByEmail = true;
        }

        public async Task<bool> CreateAccount()
        {
            // The null-safe trims make a null or whitespace-only email or name fail the check
            // instead of throwing; for example "  " trims to empty and is rejected before
            // IsValidEmail runs. Because || short-circuits, email.Trim() is only reached when
            // email is non-null.
            if (string.IsNullOrEmpty(email?.Trim()) || !IsValidEmail(email.Trim()) || string.IsNullOrEmpty(name?.Trim()))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error_Title, AppResources.LoginPage_InvalidEmailName, AppResources.App_Ok);
                return false;
            }

            try
            {
                // Name and email are stored trimmed, while the authenticator and user id go in
                // exactly as set.
                var member = new MemberContact() { Authenticator = authenticator, AuthenticationId = userId, Name = name.Trim(), Email = email.Trim() };
                // Indexing Addresses[0] needs the new contact to hold at least one address; if it
                // holds none, the exception falls to the catch below and the method returns false.
                member.Addresses[0].CellPhoneNumber = PhoneNumber;
                if (sendReceiptByEmail)
                {
                    member.SendReceiptByEMail = SendEmail.Yes;
                }
                else
                {
                    member.SendReceiptByEMail = SendEmail.No;
                }

                // A null result means creation failed without an exception, which also yields
                // false.
                MemberContact createdMember = await memberContactService.CreateMemberContactAsync(memberRepository, member);

                if (createdMember != null)
                {
                    AppData.UserLoggedOn = createdMember;
                    // Cards[0] requires the created member to have at least one card; with none,
                    // the catch below handles the exception.
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    // The stored token is the same first card id that the basket now uses.
                    await SecureStorage.SetAsync("user_Token", createdMember.Cards.FirstOrDefault()?.Id);

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (System.Exception ex)
            {
                // Any failure while building, sending or storing the member is passed to
                // HandleUiException and reported to the caller as false.
                HandleUiException(ex);
                return false;
            }
        }

        /// <summary>
        /// Only the format is checked, by letting MailAddress parse the string. Only
        /// FormatException is caught, so callers should pass a non-empty string, as CreateAccount
        /// does.
        /// </summary>
        public bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
