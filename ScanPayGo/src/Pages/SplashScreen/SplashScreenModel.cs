/*
 * Drives app startup from the splash page: LoadAppData loads the ScanPayGo setup, then routes the
 * user. A POS device goes straight to a new home page. Other devices get the welcome page pushed
 * if it has not been shown yet. If setup loaded, LoadUser restores the basket from the local
 * database and the member from a card id in secure storage, then opens the terms page, the privacy
 * page or the home page. The isLoadingSetup flag stops overlapping LoadAppData runs, and
 * setupLoaded makes LoadSetup do nothing after its first success.
 */
using ScanPayGo.Pages.Base;
using System.Threading.Tasks;
using System;
using ScanPayGo.Pages.TermsAndConditions;
using ScanPayGo.Routing;
using ScanPayGo.Utils;
using Xamarin.Forms;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using MelriVik.Omni.Domain.Services.Loyalty.Stores;
using MelriVik.Omni.Domain.Services.ScanPayGo.Setup;
using Xamarin.Essentials;
using Infrastructure.Data.Omniservice.ScanPayGo.Setup;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Infrastructure.Data.Sqlite.ScanPayGo.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;

namespace ScanPayGo.Pages.SplashScreen
{
    class SplashScreenModel : BaseModel
    {
        SetupService setupService;
        StoreService storeService;

        System.Threading.CancellationTokenSource cts;
        /// <summary>
        /// Guards LoadAppData against re-entry and is cleared on each return path after LoadSetup
        /// finishes.
        /// </summary>
        bool isLoadingSetup = false;
        /// <summary>
        /// Set only after a non-null setup has been stored; LoadSetup and LoadAppData both check
        /// it.
        /// </summary>
        bool setupLoaded = false;

        public SplashScreenModel()
            : base()
        {
            setupService = new SetupService(new SetupRepository());
            storeService = new StoreService(new StoreRepository());
        }

        public async void LoadAppData()
        {
            // A call made while an earlier one is still running returns without doing anything.
            if (isLoadingSetup)
            {
                return;
            }
            isLoadingSetup = true;

            await LoadSetup();

            // POS devices skip the welcome screen, user loading and policy checks, and the main
            // page is replaced by a new home navigation page.
            if (ScanPayGoAppData.DeviceType == ScanPayGoDeviceType.POS)
            {
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
                isLoadingSetup = false;
                return;
            }
            else
            {

                // Until the welcome flag is stored as true, the welcome page is pushed and this
                // run ends without calling LoadUser.
                if (!PreferenceUtils.GetBool(PreferenceUtils.WelcomeScreenShown, false))
                {
                    await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.WelcomePage));
                    isLoadingSetup = false;
                    return;
                }

                // When setup failed, this run does no user loading or navigation; the retry action
                // from LoadSetup's error dialog starts LoadAppData again.
                if (setupLoaded)
                {
                    LoadUser();
                }

                isLoadingSetup = false;

                }
            }

            public async void LoadUser()
            {
                MemberContactService memberContactService = new MemberContactService();
                
                try
                {
                    //Try to load basket from DB first
                    try
                    {
                        // A failure reading the local basket is swallowed so startup continues,
                        // and a null result leaves AppData.Basket unchanged.
                        using (OneListContext oneListContext = new OneListContext())
                        {
                            var list = await oneListContext.GetBasket();
                            if (list != null)
                            {
                                AppData.Basket = list;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (AppData.UserLoggedOn == null)
                    {
                        // The card id saved under this key is used to restore the member. An empty
                        // or missing value skips the lookup, and lookup failures are ignored,
                        // leaving the user logged out.
                        var cardId = await SecureStorage.GetAsync("user_Token");

                        if (!string.IsNullOrEmpty(cardId))
                        {
                            try
                            {
                                var memberRepository = new MemberRepository();
                                var memberInfo = await memberContactService.MemberContactByCardIdAsync(memberRepository, cardId);

                                if (memberInfo != null)
                                {
                                    AppData.UserLoggedOn = memberInfo;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Terms changes take precedence: if both versions changed, only the terms page
                    // is pushed on this run.
                    if (TermsAndConditionVersionChanged())
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.TermsAndConditionPage, new object[]
                        {
                            TermsAndConditionPage.UserConditionPageMode.TermsAndConditions
                        }));
                    }
                    else if (PrivacyPolicyChanged())
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.TermsAndConditionPage, new object[]
                        {
                            TermsAndConditionPage.UserConditionPageMode.PrivacyPolicy
                        }));
                    }
                    else
                    {
                        Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
                    }
            }
                catch (Exception ex)
                {
                    HandleUiException(ex,
                        Strings.AppResources.ResourceManager.GetString("Error_Title"),
                        Strings.AppResources.ResourceManager.GetString("Error_SplashScreenLoggingInMessage"));
                    // Any other failure still ends on the home page once the error has been
                    // reported.
                    Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.HomePage));
            }
            }

            /// <summary>
            /// True only when the setup has a non-empty terms version that differs from the one
            /// saved in preferences. For example, setup "3" with "2" or nothing saved gives true,
            /// and an empty setup version gives false.
            /// </summary>
            public bool TermsAndConditionVersionChanged()
            {
                if (string.IsNullOrEmpty(ScanPayGoAppData.AppSetup.TermsAndConditionVersion))
                {
                    return false;
                }

                if (PreferenceUtils.GetString(PreferenceUtils.TermsAndConditionVersion, "") == ScanPayGoAppData.AppSetup.TermsAndConditionVersion)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Same rule as TermsAndConditionVersionChanged, applied to the privacy policy version.
            /// </summary>
            public bool PrivacyPolicyChanged()
            {
                if (string.IsNullOrEmpty(ScanPayGoAppData.AppSetup.PrivacyPolicyVersion))
                {
                    return false;
                }

                if (PreferenceUtils.GetString(PreferenceUtils.PrivacyPolicyVersion, "") == ScanPayGoAppData.AppSetup.PrivacyPolicyVersion)
                {
                    return false;
                }

                return true;
            }

            public async Task LoadSetup()
        {
            if (setupLoaded)
            {
                // If app setup was loaded at app start, we don't need to load it again
                return;
            }

            try
            {
                // A null setup is turned into an exception so it reaches the same error dialog as
                // a failed call.
                var setup = await setupService.GetScanPayGoSetupAsync("");
                if (setup == null)
                {
                    throw new NullReferenceException();
                }

                // The setup is stored in both ScanPayGoAppData and AppData before setupLoaded is
                // set, so readers of either see it.
                ScanPayGoAppData.AppSetup = setup;
                AppData.ScanPayGoAppSetup = setup;
                setupLoaded = true;
        }
            catch (Exception ex)
            {
                // The dialog gets a retry label with LoadAppData as its action, so retrying reruns
                // the whole startup flow rather than only this method.
                HandleUiException(ex,
                    Strings.AppResources.ResourceManager.GetString("SplashPage_SetupErrorTitle"),
                    Strings.AppResources.ResourceManager.GetString("SplashPage_SetupErrorMessage"),
                    Strings.AppResources.ResourceManager.GetString("SplashPage_SetupErrorRetry"),
                    LoadAppData);
            }
        }
    }
}
