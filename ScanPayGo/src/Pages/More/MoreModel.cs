/*
 * View model for a page of account details and shortcuts. Each bound property raises a change
 * notification through the base model's NotifyPropertyChanged so the view's bindings refresh. The
 * constructor wires the commands and sets the initial visibility flags. Each command either pushes
 * a page onto the main navigation stack or shows a popup. CheckIfUserLoggedIn must be called
 * separately to fill or clear the account labels, and it refreshes the point balance from the
 * member service first. ImageClick and CheckIfUserLoggedIn build the same XML-like payload from
 * the signed-in contact, its account and its first card.
 */
using System;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Rg.Plugins.Popup.Services;
using System.Windows.Input;
using ScanPayGo.Views;
using Xamarin.Forms;
using ZXing.Common;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;

namespace ScanPayGo.Pages.More
{
    public class MoreModel : BaseModel
    {
        private string userLoggedIn;
        private string accountName;
        private string accountPoints;
        private string accountScannerCode;
        private ICommand userButtonCommand;
        private ICommand offersButtonCommand;
        private ICommand historyCommand;
        private ICommand storeButtonCommand;
        private ICommand settingsButtonCommand;
        private ICommand imageClicked;
        private bool showSettings;
        private bool customerQrCodeIsVisible;

        public string UserLoggedIn { get => userLoggedIn; set { userLoggedIn = value; NotifyPropertyChanged("UserLoggedIn"); } }
        /// <summary>
        /// Re-exposes the base model's SecondaryColor and raises no notification of its own.
        /// </summary>
        public Color SecondaryColorConverter => SecondaryColor;
        public string AccountName { get => accountName; set { accountName = value; NotifyPropertyChanged("AccountName"); } }
        public string AccountPoints { get => accountPoints; set { accountPoints = value; NotifyPropertyChanged("AccountPoints"); } }
        public string AccountScannerCode { get => accountScannerCode; set { accountScannerCode = value; NotifyPropertyChanged("AccountScannerCode"); } }

        public ICommand HistoryCommand { get => historyCommand; set { historyCommand = value; NotifyPropertyChanged("HistoryCommand"); } }
        public ICommand OffersButtonCommand { get => offersButtonCommand; set { offersButtonCommand = value; NotifyPropertyChanged("OffersButtonCommand"); } }
        public ICommand StoreButtonCommand { get => storeButtonCommand; set { storeButtonCommand = value; NotifyPropertyChanged("StoreButtonCommand"); } }
        public ICommand SettingsButtonCommand { get => settingsButtonCommand; set { settingsButtonCommand = value; NotifyPropertyChanged("SettingsButtonCommand"); } }
        public ICommand UserCommand { get => userButtonCommand; set { userButtonCommand = value; NotifyPropertyChanged("UserCommand"); } }
        public ICommand ImageClicked { get => imageClicked; set { imageClicked = value; NotifyPropertyChanged("ImageClicked"); } }

        public bool ShowSettings { get => showSettings; set { showSettings = value; NotifyPropertyChanged("ShowSettings"); } }
        public bool CustomerQrCodeIsVisible { get => customerQrCodeIsVisible; set { customerQrCodeIsVisible = value; NotifyPropertyChanged("CustomerQrCodeIsVisible"); } }

        /// <summary>
        /// A new 500 by 500 options object is built on every read; being fixed, it needs no change
        /// notification.
        /// </summary>
        public EncodingOptions BarcodeOptions =>
        new EncodingOptions
        {
            Height = 500,
            Width = 500
        };

        public MoreModel()
        {
            OffersButtonCommand = new Command(LoadOffersScreen);
            HistoryCommand = new Command(LoadHistoryScreen);
            StoreButtonCommand = new Command(LoadStores);
            SettingsButtonCommand = new Command(LoadSettings);
            UserCommand = new Command(OpenUserPage);
            ImageClicked = new Command(ImageClick);

            // Nothing in this class sets it back to false.
            ShowSettings = true;

            // Checked when the model is built; signing out later hides it again (CheckIfUserLoggedIn).
            if (AppData.UserLoggedOn != null && ScanPayGoAppData.AppSetup.ShowCustomerQrCode)
                CustomerQrCodeIsVisible = true;
            else
                CustomerQrCodeIsVisible = false;
        }

        /// <summary>
        /// Rebuilds the payload from the current user before showing it, so the popup gets current
        /// ids rather than whatever the last CheckIfUserLoggedIn stored. It reads the signed-in
        /// user, its account and its first card, so it needs a signed-in user with at least one
        /// card.
        /// </summary>
        private async void ImageClick(object obj)
        {
            // For contact 7, account 3 and card 12 this gives
            // "<mobiledevice><contactid>7</contactid><accountid>3</accountid><cardid>12</cardid></mobiledevice>".
            AccountScannerCode = $"<mobiledevice><contactid>{AppData.UserLoggedOn.Id}</contactid><accountid>{AppData.UserLoggedOn.Account.Id}</accountid><cardid>{AppData.UserLoggedOn.Cards[0].Id}</cardid></mobiledevice>";

            // Shown through the popup plugin's own stack, not pushed onto the page navigation
            // stack.
            await PopupNavigation.Instance.PushAsync(new PopUpImageView(AccountScannerCode));
        }

        private async void OpenUserPage()
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ProfilePage));
        }

        /// <summary>
        /// History is the only page here that requires sign-in; guests get a localized alert
        /// instead of navigation.
        /// </summary>
        private async void LoadHistoryScreen(object obj)
        {
            if (AppData.UserLoggedOn == null)
                await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("MorePage_UserNotLoggedIn"),
                    AppResources.ResourceManager.GetString("MorePage_UserNotLoggedInDetail"),
                    AppResources.ResourceManager.GetString("App_Ok"));
            else
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.HistoryPage));
        }

        private async void LoadStores(object obj)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.StoreMapPage));
        }

        private async void LoadOffersScreen(object obj)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OfferPage));
        }

        private async void LoadSettings()
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.SettingsPage));
        }

        /// <summary>
        /// Being async void, callers cannot await it, and the labels change only after the balance
        /// call has finished.
        /// </summary>
        public async void CheckIfUserLoggedIn()
        {
            if (AppData.UserLoggedOn != null)
            {
                var service = new MemberContactService();
                // The balance is fetched for the first card and stored on the account before
                // FormatPoints runs, so the points label shows the fresh value rather than the
                // cached one; when it can't be fetched, the cached one is shown.
                try
                {
                    // The balance is looked up by the first card's id, so a signed-in user needs
                    // at least one card.
                    var balance = await service.MemberContactGetPointBalanceAsync(new MemberRepository(), AppData.UserLoggedOn.Cards[0].Id);
                    AppData.UserLoggedOn.Account.PointBalance = balance;
                }
                catch (Exception ex)
                {
                    // A failure is reported only if the user is still signed in, so someone who
                    // signed out during the call sees no error.
                    if (AppData.UserLoggedOn != null)
                        HandleUiException(ex);
                }

                // Signed out while the balance was on its way: the labels already say so.
                if (AppData.UserLoggedOn == null)
                    return;

                // While signed in, the label reads as the log-out action; the signed-out branch
                // swaps it for the login text.
                UserLoggedIn = AppResources.ResourceManager.GetString("MorePage_LogOut");
                AccountPoints = AppData.UserLoggedOn.FormatPoints();
                AccountName = AppData.UserLoggedOn.Name;

                AccountScannerCode = $"<mobiledevice><contactid>{AppData.UserLoggedOn.Id}</contactid><accountid>{AppData.UserLoggedOn.Account.Id}</accountid><cardid>{AppData.UserLoggedOn.Cards[0].Id}</cardid></mobiledevice>";
            }
            else
            {
                // Clears every account label and the payload, and hides the code, which only the
                // constructor can show again.
                UserLoggedIn = AppResources.ResourceManager.GetString("MorePage_Login");
                AccountPoints = string.Empty;
                AccountName = string.Empty;
                AccountScannerCode = string.Empty;
                CustomerQrCodeIsVisible = false;
            }
        }
    }
}
