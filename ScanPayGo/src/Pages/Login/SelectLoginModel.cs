/*
 * Backs the login-choice page. The constructor turns on each provider button whose AppSetup flag
 * is set, with Apple also requiring iOS, and SocialMediaLogin turns a provider's user id into a
 * signed-in member. On a match it stores the account and its first card and returns to the root
 * page. An unknown member is offered the sign-up page, filled with the values the provider gave.
 */
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Domain.Services.ScanPayGo;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ScanPayGo.Pages.Login
{
    public class SelectLoginModel : BaseModel
    {
        MemberContactService memberContactService;
        MemberRepository memberRepository;
        private bool isLoading;
        private bool audkenniLoginEnabled;
        private bool googleLoginEnabled;
        private bool facebookLoginEnabled;
        private bool appleLoginEnabled;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public bool AudkenniLoginEnabled
        {
            get { return audkenniLoginEnabled; }
            set
            {
                audkenniLoginEnabled = value;
                NotifyPropertyChanged("AudkenniLoginEnabled");
            }
        }

        public bool GoogleLoginEnabled
        {
            get { return googleLoginEnabled; }
            set
            {
                googleLoginEnabled = value;
                NotifyPropertyChanged("GoogleLoginEnabled");
            }
        }

        public bool FacebookLoginEnabled
        {
            get { return facebookLoginEnabled; }
            set
            {
                facebookLoginEnabled = value;
                NotifyPropertyChanged("FacebookLoginEnabled");
            }
        }

        public bool AppleLoginEnabled
        {
            get { return appleLoginEnabled; }
            set
            {
                appleLoginEnabled = value;
                NotifyPropertyChanged("AppleLoginEnabled");
            }
        }
        /// <summary>
        /// Flags are only ever switched on here, so a provider disabled in AppSetup keeps the
        /// default false. For example, with the Google and Apple flags both set on Android, only
        /// Google is shown.
        /// </summary>
        public SelectLoginModel()
        {
            memberContactService = new MemberContactService();
            memberRepository = new MemberRepository();

            if (ScanPayGoAppData.AppSetup.GoogleLoginEnabled)
            {
                GoogleLoginEnabled = true;
            }
            if (ScanPayGoAppData.AppSetup.AudkenniLoginEnabled)
            {
                AudkenniLoginEnabled = true;
            }
            if (ScanPayGoAppData.AppSetup.FacebookLoginEnabled)
            {
                FacebookLoginEnabled = true;
            }
            if (ScanPayGoAppData.AppSetup.AppleLoginEnabled && Device.RuntimePlatform == Device.iOS)
            {
                AppleLoginEnabled = true;
            }
        }





        /// <summary>
        /// Takes the provider name and the id it returned; email and name default to empty strings
        /// and are used only for the sign-up page. Because the method is async void, its caller
        /// cannot await it or see its exceptions, so every failure is handled here and IsLoading is
        /// cleared in finally.
        /// </summary>
        public async void SocialMediaLogin(string authenticator, string userId, string email = "", string name = "")
        {

            IsLoading = true;

            try
            {
                MemberContact account;

                account = await memberContactService.SocialLogonAsync(memberRepository, authenticator, userId);

                // A null account ends quietly: no navigation, no message, and only IsLoading
                // cleared.
                if (account != null)
                {
                    AppData.UserLoggedOn = account;
                    // An account with no cards makes First throw, and the general catch below
                    // shows the error message.
                    AppData.Basket.CardId = AppData.UserLoggedOn.Cards.First().Id;

                    await SecureStorage.SetAsync("user_Token", account.Cards?.FirstOrDefault()?.Id);

                    // Returns to the first page, however many pages were pushed on top of it.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync(true);
                }
            }
            catch (LSOmniException ex)
            {
                if (ex.StatusCode == MelriVik.Omni.Domain.DataModel.Base.StatusCode.ObjectNotFound)
                {
                    // The prompt is not awaited, so finally clears IsLoading before the user
                    // answers.
                    Xamarin.Forms.Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                   {
                       bool answer = await App.Current.MainPage.DisplayAlert(Strings.AppResources.LoginPage_AccountNotFound, Strings.AppResources.LoginPage_CreateAccountQuestion, Strings.AppResources.App_Yes, Strings.AppResources.App_No);
                       if (answer)
                       {
                           // This is the same five-slot array the phone sign-in uses; the last
                           // slot, which holds the phone number there, is empty for these
                           // providers.
                           await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.SocialLoginInfoPage, new string[] { authenticator, userId, email, name, "" }));
                       }
                   });
                }
                else
                {
                    HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_CreateAccountMessage);
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, Strings.AppResources.Error_Title, Strings.AppResources.Error_CreateAccountMessage);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
