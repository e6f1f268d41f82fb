/*
 * Runs the checkout payment screen for one order. The constructor hands the order to the bound
 * PaymentModel and builds the basket row template. The handlers move between three panels (payment
 * options, pay with a saved card, add a card) by setting the model's Show flags. Each payment
 * route posts the order through the model and pushes a page only when that returns true: the
 * pay-at-register page, a check-basket page when CheckOrder is true, a gate QR code page when the
 * app setup enables the close gate, or else the checkout-completed page. The model subscribes on
 * appearing and unsubscribes on disappearing. On iOS the card fields get extra bottom margin while
 * they are edited.
 */
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Converters;
using ScanPayGo.Extensions;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {
        public PaymentPage(MelriVik.Omni.Domain.DataModel.Loyalty.Orders.Order order)
        {
            // BindingContext is never assigned in this class, yet every handler casts it to
            // PaymentModel, so it has to hold one once InitializeComponent returns.
            InitializeComponent();
            // The template gets this page as its only parent, so its resource lookups try the
            // page's own Resources before the application's.
            BasketCollectionView.ItemTemplate = new DataTemplate(new PaymentLineTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            (BindingContext as PaymentModel).Order = order;
            (BindingContext as PaymentModel).PayWithLoyaltyPointsAvailability();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // CreditCardSaved only turns one flag on and clears none, so whichever panel flags are
            // already set stay as they are.
            CreditCardSaved();
            (BindingContext as PaymentModel).Subscribe();
            (BindingContext as PaymentModel).LoadCards();
        }

        protected override void OnDisappearing()
        {
            (BindingContext as PaymentModel).Unsubscribe();
            // Unsubscribe pairs with the Subscribe in OnAppearing, so each appearance's
            // subscription is closed by the matching disappearance.
            base.OnDisappearing();
        }

        private void CreditCardSaved()
        {
            if ((BindingContext as PaymentModel).HasCardsSaved)
                (BindingContext as PaymentModel).ShowPayWithCard = true;
            else
                (BindingContext as PaymentModel).ShowPaymentOptions = true;
        }

        private async void PayWithCard_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).ShowPaymentOptions = false;
            (BindingContext as PaymentModel).ShowPayWithCard = true;
            (BindingContext as PaymentModel).ShowAddCard = false;
        }

        private async void PayAtRegister_OnClicked(object sender, EventArgs e)
        {
            // A false result leaves the shopper on this page. SalesEntry is read only after the
            // post succeeded, so the next page gets the entry that the post produced.
            if (await (BindingContext as PaymentModel).PostOrderWithoutPayment())
            {
                await Navigation.PushAsync(PageGenerator.GetPage(PageType.PayAtPosPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
            }
        }

        private async void PayWithLoyaltyPoints_OnClicked(object sender, EventArgs e)
        {
            if (await (BindingContext as PaymentModel).PostOrderWithLoyaltyPoints())
            {
                // With the close gate enabled, the QR code page is pushed on the application's
                // main page navigation rather than this page's, with two true arguments. Otherwise
                // checkout ends on the completed page.
                if (ScanPayGoAppData.AppSetup.CloseGateEnabled)
                    await Application.Current.MainPage.Navigation.PushAsync(
                        PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { true, true }));
                else
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
            }
        }

        private void PlatformPayment_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).PayWithPlatformPayment();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
        }

        private void AddCard_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).AddCard();
        }

        private void CloseAddCardScreen(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).ShowPayWithCard = true;
            (BindingContext as PaymentModel).ShowAddCard = false;
            (BindingContext as PaymentModel).ShowPaymentOptions = false;
        }

        private void TapGestureRecognizer_OnCanceled(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).ShowPayWithCard = true;
            (BindingContext as PaymentModel).ShowAddCard = false;
            (BindingContext as PaymentModel).ShowPaymentOptions = false;
        }

        private async void TapGestureRecognizer_OnAccepted(object sender, EventArgs e)
        {
            // AllFieldsAreFilledOut contains no await, so its task is already finished and Result
            // returns at once.
            if (AllFieldsAreFilledOut().Result)
            {
                CardInformation cardInformation = GetNewCardInformation();
                // The card payment comes first and the order post second. A null payment stops the
                // flow silently and posts nothing.
                var orderPayment = await (BindingContext as PaymentModel).CardPayment(cardInformation);
                if (orderPayment != null)
                {
                    if (await (BindingContext as PaymentModel).PostOrderWithCard(orderPayment))
                    {
                        // The card is saved only after both the payment and the order post
                        // succeeded. SaveCardInformation is async void and not awaited, so the
                        // navigation below does not wait for the card to be stored.
                        if (SaveCardCheckBox.IsChecked)
                        {
                            SaveCardInformation();
                        }

                        // A true CheckOrder sends the shopper to the basket check first. Only when
                        // it is false do the close-gate setting and the completed page decide
                        // where to go.
                        if (await (BindingContext as PaymentModel).CheckOrder())
                            await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckBasketPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
                        else if (ScanPayGoAppData.AppSetup.CloseGateEnabled)
                            await Application.Current.MainPage.Navigation.PushAsync(
                                PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { true, true }));
                        else
                            await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
                    }
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new PopUpView(AppResources.ResourceManager.GetString("PaymentPage_FillAllField"), AppResources.ResourceManager.GetString("App_Ok"), null));
            }
        }

        private async Task<bool> AllFieldsAreFilledOut()
        {
            // Only emptiness is tested, so a field holding just spaces counts as filled. The
            // number is not matched against any brand pattern here.
            if (!string.IsNullOrEmpty((BindingContext as PaymentModel).CardNumberDigits) && !string.IsNullOrEmpty((BindingContext as PaymentModel).CardCvv) && !string.IsNullOrEmpty((BindingContext as PaymentModel).CardExpirationDate))
                return true;

            return false;
        }

        private CardInformation GetNewCardInformation()
        {
            // For 4111111111111111 matching the Visa pattern, this gives the CardVisa text, a dash
            // and 1111. A number shorter than four characters is kept whole, because the start
            // index is clamped to 0.
            var maskedCardNumberWithBrand = GetCardBrand((BindingContext as PaymentModel).CardNumberDigits) + "-" + (BindingContext as PaymentModel).CardNumberDigits.Substring(Math.Max(0, (BindingContext as PaymentModel).CardNumberDigits.Length - 4));
            // The full entered number becomes the token for this payment, while the masked text
            // holds only the brand and last four characters.
            return new CardInformation
            {
                CardToken = (BindingContext as PaymentModel).CardNumberDigits,
                MaskedCardNumber = maskedCardNumberWithBrand
            };
        }

        private async void SaveCardInformation()
        {
            // This uses the same masking as GetNewCardInformation but with spaces around the dash,
            // so the saved entry reads as the brand text, " - " and 1111.
            var maskedCardNumberWithBrand = GetCardBrand((BindingContext as PaymentModel).CardNumberDigits) + " - " + (BindingContext as PaymentModel).CardNumberDigits.Substring(Math.Max(0, (BindingContext as PaymentModel).CardNumberDigits.Length - 4));
            CardInformation cardInformation = new CardInformation();
            // The stored card gets a fresh random token rather than the entered number: 32 hex
            // digits with no hyphens, from the N format.
            cardInformation.CardToken = Guid.NewGuid().ToString("N");
            cardInformation.MaskedCardNumber = maskedCardNumberWithBrand;
            await CardPreferenceUtils.AddCardInfo(AppData.ScanPayGoAppSetup, cardInformation, string.Empty);
        }

        private string GetCardBrand(string number)
        {
            if (string.IsNullOrEmpty(number)) return "";
            // Dashes are removed before matching, so 4111-1111-1111-1111 is tested as sixteen
            // plain digits. The masked text above still uses the original string.
            string cardNumber = number.Replace("-", string.Empty);

            // The patterns are tried in this order and the first match wins. A number that matches
            // none gets the CardNotFound text, while an empty number returns an empty brand
            // earlier.
            if (BaseCardValidator.visaRegex.IsMatch(cardNumber)) return AppResources.CardVisa;
            if (BaseCardValidator.amexRegex.IsMatch(cardNumber)) return AppResources.CardAmex;
            if (BaseCardValidator.masterRegex.IsMatch(cardNumber)) return AppResources.CardMasterCard;
            if (BaseCardValidator.dinnersRegex.IsMatch(cardNumber)) return AppResources.CardDinners;
            if (BaseCardValidator.discoverRegex.IsMatch(cardNumber)) return AppResources.CardDiscover;
            if (BaseCardValidator.jcbRegex.IsMatch(cardNumber)) return AppResources.CardJCB;
            return AppResources.CardNotFound;
        }

        private void SecondaryCreditCardClicked(object sender, EventArgs e)
        {
            // This handler and LastUsedCreditCardButtonClicked mirror each other. The chosen
            // button takes SecondaryColor, the other takes NeutralColor, and each pair of images
            // swaps visibility. SelectedCard is 1 for the secondary card and 0 for the last-used
            // one.
            SecondaryCreditCardButton.TextColor = (Color)Application.Current.Resources["SecondaryColor"];
            LastUsedCreditCardButton.TextColor = (Color)Application.Current.Resources["NeutralColor"];
            SecondaryCreditCardImageYellow.IsVisible = true;
            SecondaryCreditCardImageNeutral.IsVisible = false;
            LastUsedCreditCardImageNeutralColor.IsVisible = true;
            LastUsedCreditCardImageSecondaryColor.IsVisible = false;
            (BindingContext as PaymentModel).SelectedCard = 1;
        }

        private void LastUsedCreditCardButtonClicked(object sender, EventArgs e)
        {
            LastUsedCreditCardButton.TextColor = (Color)Application.Current.Resources["SecondaryColor"];
            SecondaryCreditCardButton.TextColor = (Color)Application.Current.Resources["NeutralColor"];
            SecondaryCreditCardImageYellow.IsVisible = false;
            SecondaryCreditCardImageNeutral.IsVisible = true;
            LastUsedCreditCardImageNeutralColor.IsVisible = false;
            LastUsedCreditCardImageSecondaryColor.IsVisible = true;
            (BindingContext as PaymentModel).SelectedCard = 0;
        }

        private void PaymentOptionsClicked(object sender, EventArgs e)
        {
            (BindingContext as PaymentModel).ShowPaymentOptions = true;
            (BindingContext as PaymentModel).ShowPayWithCard = false;
            (BindingContext as PaymentModel).ShowAddCard = false;
        }

        private async void ClickedOutOfPaymentOptions(object sender, EventArgs e)
        {
            // With saved cards, leaving the options returns to the pay-with-card panel. Without
            // them there is no such panel, so the page is popped instead.
            if ((BindingContext as PaymentModel).HasCardsSaved)
            {
                (BindingContext as PaymentModel).ShowPaymentOptions = false;
                (BindingContext as PaymentModel).ShowPayWithCard = true;
                (BindingContext as PaymentModel).ShowAddCard = false;
            }
            else
            {
                // The pop is discarded here rather than awaited, which is the only difference from
                // ClosePaymentOptions.
                _ = Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        private async void ClosePaymentOptions(object sender, EventArgs e)
        {
            if ((BindingContext as PaymentModel).HasCardsSaved)
            {
                (BindingContext as PaymentModel).ShowPaymentOptions = false;
                (BindingContext as PaymentModel).ShowPayWithCard = true;
                (BindingContext as PaymentModel).ShowAddCard = false;
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        private async void PayOrderWithSelectedCard(object sender, EventArgs e)
        {
            if ((BindingContext as PaymentModel).HasCardsSaved)
            {
                // Unlike the new-card path, no card information is built and nothing is saved.
                // Null goes to CardPayment, and the routing after a successful post is the same.
                var orderPayment = await (BindingContext as PaymentModel).CardPayment(null);
                if (orderPayment != null)
                {
                    if (await (BindingContext as PaymentModel).PostOrderWithCard(orderPayment))
                    {
                        if (await (BindingContext as PaymentModel).CheckOrder())
                            await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckBasketPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
                        else if (ScanPayGoAppData.AppSetup.CloseGateEnabled)
                            await Application.Current.MainPage.Navigation.PushAsync(
                                PageGenerator.GetPage(PageType.OpenGateQrCode, new object[] { true, true }));
                        else
                            await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { (BindingContext as PaymentModel).SalesEntry }));
                    }
                }
            }
            else
            {
                (BindingContext as PaymentModel).AddCard();
            }
        }

        private void MyCardNumber_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS the focused number field gets a 100-unit bottom margin with 12 on each
                // side. Only MyCardNumber_Completed restores 8 horizontal and 4 vertical, so
                // leaving the field another way keeps the larger margin.
                MyCardNumber.Margin = new Thickness(12, 00, 12, 100);
            }
        }

        private void MyCardNumberExpirationDate_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // Focusing either the expiration date or the CVV gives both fields the same
                // 200-unit bottom margin, so the two always change together.
                MyCardNumberExpirationDate.Margin = new Thickness(12, 00, 12, 200);
                MyCardNumberCvv.Margin = new Thickness(12, 00, 12, 200);
            }
        }

        private void MyCardNumberCvv_Focused(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                MyCardNumberExpirationDate.Margin = new Thickness(12, 00, 12, 200);
                MyCardNumberCvv.Margin = new Thickness(12, 00, 12, 200);
            }
        }

        private void MyCardNumberCvv_Completed(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // Either Completed handler resets both fields, matching the way the focus handlers
                // set both.
                MyCardNumberExpirationDate.Margin = new Thickness(8, 4);
                MyCardNumberCvv.Margin = new Thickness(8, 4);
            }
        }

        private void MyCardNumberExpirationDate_Completed(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                MyCardNumberExpirationDate.Margin = new Thickness(8, 4);
                MyCardNumberCvv.Margin = new Thickness(8, 4);
            }
        }

        private void MyCardNumber_Completed(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                MyCardNumber.Margin = new Thickness(8, 4);
            }
        }
    }
}
