/*
 * Shows a QR code for passing the store gate, either on the way in or on the way out, and handles
 * the page's single button. The constructor reads its two flags, asks the bound
 * OpenGateQrCodeModel for the matching code and sets the texts. When leaving, the button handler
 * stops the model's timer. It then either clears the basket and moves on to a survey or the root
 * page, or simply goes back. When entering, it may discard an existing basket after asking, then
 * makes the scanner the new main page.
 */
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Extensions.OpenGate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenGateQrCode : ContentPage
    {
        //Values
        private bool leavingStore;
        /// <summary>
        /// Both flags are set once in the constructor and read again by the button handler.
        /// </summary>
        private bool finalizedTransaction;

        public OpenGateQrCode(bool leavingStore, bool finalizedTransaction)
        {
            // Must come first, because the named labels and the button used below only exist after
            // the XAML is loaded.
            InitializeComponent();
            this.leavingStore = leavingStore;
            this.finalizedTransaction = finalizedTransaction;

            if (leavingStore)
            {
                StartShoppingButton.Text = AppResources.ResourceManager.GetString("OpenGateQrCode_Leaving");
                LeavingShopQrCode();
            }
            else
            {
                StartShoppingQrCode();
                LeavingWithoutShoppingText.Text = AppResources.ResourceManager.GetString("OpenGateQrCode_EnjoyTheRide");
            }
        }

        private void LeavingShopQrCode()
        {
            // After a completed transaction the countdown text is hidden and a thank-you shown.
            // Otherwise the text about leaving without shopping is made visible.
            if (finalizedTransaction)
            {
                (this.BindingContext as OpenGateQrCodeModel).LeavingShopAfterTransactionQrCode();
                TimeLeftText.IsVisible = false;
                ActiveQrCodeText.Text = AppResources.ResourceManager.GetString("OpenGateQrCode_ThankYouForShopping");
            }
            else
            {
                (this.BindingContext as OpenGateQrCodeModel).LeavingShopWithoutTransactionQrCode();
                LeavingWithoutShoppingText.IsVisible = true;
            }

        }

        private async void StartShoppingQrCode()
        {
            (this.BindingContext as OpenGateQrCodeModel).StartShoppingQRCode();
        }

        private async void StartShopping(object sender, EventArgs e)
        {
            if (leavingStore)
            {
                // The page is left for good, so its countdown must not pop another page later.
                (this.BindingContext as OpenGateQrCodeModel).StopTimer();
                if (finalizedTransaction)
                {
                    // The in-memory basket is cleared before navigating, and the stored copy is
                    // deleted only after navigation finishes.
                    AppData.Basket.Clear();

                    // The survey setting decides between pushing the experience page and returning
                    // to the root page.
                    if (AppData.ScanPayGoAppSetup.CustomerSurveyEnabled)
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.ExperiencePage));
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopToRootAsync(true);
                    }
                    await new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().DeleteBasket();
                        
                }
                else
                {
                    // Without a completed transaction, leaving just returns to the previous page.
                    await Navigation.PopAsync(true);
                }
            }else
            {
                if (AppData.Basket != null)
                {
                    // A null Items list yields null, the comparison is false, and no prompt is
                    // shown.
                    if (AppData.Basket.Items?.Count > 0)
                    {
                        // Answering No makes DisplayAlert return false, which drops the basket;
                        // Yes keeps it.
                        if(!await DisplayAlert(AppResources.ResourceManager.GetString("ScanPayGoScannerPage_ContinueShopping"), @AppResources.ResourceManager.GetString("ScanPayGoScannerPage_ContinueShoppingDetail"), AppResources.ResourceManager.GetString("App_Yes"),AppResources.ResourceManager.GetString("App_No")))
                        {
                            AppData.Basket = null;
                            // Any failure deleting the stored basket is ignored, since the
                            // in-memory basket is already null.
                            try
                            {
                                await new Infrastructure.Data.Sqlite.ScanPayGo.OneLists.OneListContext().DeleteBasket();
                            }
                            catch (Exception) { }
                        }
                    }
                }
                PreferenceUtils.SetBool(PreferenceUtils.StartScanning, false);
                // Replacing MainPage with a new NavigationPage discards the current navigation
                // stack, so this page cannot be returned to.
                Application.Current.MainPage = new NavigationPage(PageGenerator.GetPage(PageType.ScanPayGoScanner));
                (this.BindingContext as OpenGateQrCodeModel).StopTimer();
            }
        }
    }
}
