/*
 * View model for a profile page. On construction it copies the logged-in member from AppData into
 * bindable properties and builds a scanner code string from the contact, account and first card
 * ids. It also wires commands that show that code in a popup image and open the add-card page.
 * UpdateMemberContact writes the email-receipt choice onto the member returned by
 * AppData.UserLoggedOn and sends it to the member service, with IsLoading raised around the call.
 * LoadSavedCards fills at most two card slots from CardPreferenceUtils, DeleteCard reloads those
 * slots after a removal, and Logout removes the stored token and clears the user.
 */
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Common;

namespace ScanPayGo.Pages.Profile
{
    public class ProfileModel : BaseModel
    {
        MemberContact userLoggedIn;
        public MemberContact UserLoggedIn
        {
            get { return userLoggedIn; }
            set
            {
                userLoggedIn = value;
                NotifyPropertyChanged(nameof(UserLoggedIn));
            }
        }

        string accountPoints;
        string accountScannerCode;
        bool sendReceiptByEmail;
        private ICommand imageClicked;
        private bool isLoading;
        private CardInformation cardOne;
        private CardInformation cardTwo;
        private ICommand addCreditcard;
        private bool cardOneIsVisible;
        private bool cardTwoIsVisible;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        public CardInformation CardOne
        {
            get { return cardOne; }
            set
            {
                cardOne = value;
                NotifyPropertyChanged(nameof(CardOne));
                // The visibility flag is stored in its own field, not computed from the card, so
                // this extra notification only makes bindings re-read the current flag.
                NotifyPropertyChanged(nameof(CardOneIsVisible));
            }
        }

        public CardInformation CardTwo
        {
            get { return cardTwo; }
            set
            {
                cardTwo = value;
                NotifyPropertyChanged(nameof(CardTwo));
                NotifyPropertyChanged(nameof(CardTwoIsVisible));
            }
        }

        public bool CardOneIsVisible
        {
            get { return cardOneIsVisible; }
            set
            {
                cardOneIsVisible = value;
                NotifyPropertyChanged(nameof(CardOneIsVisible));
            }
        }

        public bool CardTwoIsVisible
        {
            get { return cardTwoIsVisible; }
            set
            {
                cardTwoIsVisible = value;
                NotifyPropertyChanged(nameof(CardTwoIsVisible));
            }
        }

        public string AccountPoints
        {
            get { return accountPoints; }
            set
            {
                accountPoints = value;
                NotifyPropertyChanged(nameof(AccountPoints));
            }
        }

        public bool SendReceiptByEmail
        {
            get { return sendReceiptByEmail; }
            set
            {
                sendReceiptByEmail = value;
                NotifyPropertyChanged(nameof(SendReceiptByEmail));
            }
        }

        public ICommand AddCreditcard
        {
            get => addCreditcard;
            set
            {
                addCreditcard = value;
                NotifyPropertyChanged(nameof(AddCreditcard));
            }
        }

        public string AccountScannerCode
        {
            get { return accountScannerCode; }
            set { accountScannerCode = value; NotifyPropertyChanged(nameof(AccountScannerCode)); }
        }

        /// <summary>
        /// A new 500 by 500 ZXing EncodingOptions object is built on every read.
        /// </summary>
        public EncodingOptions BarcodeOptions { get { return new EncodingOptions { Height = 500, Width = 500 }; } }
        public ICommand ImageClicked { get => imageClicked; set { imageClicked = value; NotifyPropertyChanged(nameof(ImageClicked)); } }

        public ProfileModel()
        {
            // The constructor needs a logged-in user with an Account and at least one card,
            // because Cards[0] is indexed without a check.
            UserLoggedIn = AppData.UserLoggedOn;
            AccountPoints = AppData.UserLoggedOn.FormatPoints();
            // The pieces are joined in a fixed order, for example contact C1, account A1 and card
            // K1 give
            // "<mobiledevice><contactid>C1</contactid><accountid>A1</accountid><cardid>K1</cardid>".
            AccountScannerCode = "<mobiledevice><contactid>" + AppData.UserLoggedOn.Id
              + "</contactid><accountid>"
              + AppData.UserLoggedOn.Account.Id
              + "</accountid><cardid>"
              + AppData.UserLoggedOn.Cards[0].Id
              + "</cardid>";
            ImageClicked = new Command(ImageClick);
            AddCreditcard = new Command(AddCreditcardCommand);
            // Only SendEmail.Yes maps to true, and every other value shows as false.
            if (AppData.UserLoggedOn.SendReceiptByEMail == SendEmail.Yes)
                SendReceiptByEmail = true;
            else
                SendReceiptByEmail = false;
        }

        /// <summary>
        /// Bound through the AddCreditcard command, it pushes the page built by PageGenerator onto
        /// the main page's navigation stack.
        /// </summary>
        private async void AddCreditcardCommand(object obj)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.LsPayAddCardPage));
        }

        public async void UpdateMemberContact()
        {
            // IsLoading is set before the service call and cleared in finally, so it drops back to
            // false whether the update succeeds or throws.
            IsLoading = true;
            MemberContactService service = new MemberContactService();
            try
            {
                var updateData = new MemberContact();
                // This replaces the MemberContact created above, so the receipt flag is written
                // onto the object AppData.UserLoggedOn returns, and that object is what gets sent.
                updateData = AppData.UserLoggedOn;
                if (SendReceiptByEmail)
                    updateData.SendReceiptByEMail = SendEmail.Yes;
                else
                    updateData.SendReceiptByEMail = SendEmail.No;

                await service.UpdateMemberContactAsync(new MemberRepository(), updateData);
            }
            catch (Exception ex)
            {
                // Any exception from the update is shown to the user through HandleUiException,
                // using the error title and message resource strings.
                HandleUiException(ex,
                    AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_CreateAccountMessage"));
            }
            finally
            {
                IsLoading = false;
            }
        }

        async void ImageClick(object obj)
        {
            // The popup is given the scanner code string built in the constructor.
            await PopupNavigation.Instance.PushAsync(new PopUpImageView(AccountScannerCode));
        }

        public void Logout()
        {
            // The token stored under "user_Token" is removed first, and then AppData drops the
            // current user.
            SecureStorage.Remove("user_Token");
            AppData.ClearUser();
        }

        public async Task LoadSavedCards()
        {
            List<CardInformation> cards = await CardPreferenceUtils.GetCardInfo();
            // On an empty list both slots are hidden and the saved card info is cleared, while
            // CardOne and CardTwo keep their old values and are only hidden.
            if (cards.Count == 0)
            {
                CardOneIsVisible = false;
                CardTwoIsVisible = false;
                CardPreferenceUtils.ClearSavedInfo();
            }

            if (cards != null && cards.Count > 0)
            {
                // One card shows only slot one, and two or more fill both slots, so with three
                // cards the third is not shown.
                CardOne = cards[0];
                CardOneIsVisible = true;
                CardTwoIsVisible = false;
                if (cards.Count > 1)
                {
                    CardTwo = cards[1];
                    CardTwoIsVisible = true;
                }
            }
        }

        public async void DeleteCard(CardInformation cardInfo)
        {
            // Reloading after the delete updates both slots and their visibility to match the
            // remaining cards.
            await CardPreferenceUtils.DeleteCard(cardInfo);
            await LoadSavedCards();
        }
    }
}
