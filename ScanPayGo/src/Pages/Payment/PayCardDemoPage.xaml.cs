/*
 * A demo payment page that takes card details, optionally filled in by the PayCards scanner. On
 * purchase it posts the order through the bound PayCardDemoModel, saves a masked card entry, then
 * opens one of two pages based on CheckOrder. Saved cards build up as one JSON list under a single
 * SecureStorage key. Each save reads that list, appends to it and writes it back. Every handler
 * casts BindingContext to PayCardDemoModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using Newtonsoft.Json;
using Plugin.PayCards;
using ScanPayGo.Converters;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Math;

namespace ScanPayGo.Pages.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayCardDemoPage : ContentPage
    {
        public PayCardDemoPage(Order order)
        {
            // The cast below only works if BindingContext is already a PayCardDemoModel once
            // InitializeComponent has run.
            InitializeComponent();
            ((PayCardDemoModel)BindingContext).Order = order;
        }

        async void Purchase_OnClicked(object sender, EventArgs e)
        {
            // If PostOrder returns false, nothing else happens: no card is saved and no navigation
            // occurs.
            if (await ((PayCardDemoModel)BindingContext).PostOrder())
            {
                // The save is awaited before CheckOrder, and it swallows its own exceptions, so
                // navigation still goes ahead if saving fails.
                await SaveCardInformation();
                // True opens CheckBasketPage and false opens CheckoutCompletedPage, and both
                // receive the model's SalesEntry.
                if (await ((PayCardDemoModel)BindingContext).CheckOrder())
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckBasketPage, new object[] { ((PayCardDemoModel)BindingContext).SalesEntry }));
                }
                else
                {
                    await Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { ((PayCardDemoModel)BindingContext).SalesEntry }));
                }
            }
        }

        async Task SaveCardInformation()
        {
            try
            {
                string cardNumber = ((PayCardDemoModel)BindingContext).CardNumber;
                // For a number matched as Visa that ends in 1111, this gives "Visa - 1111". Max(0,
                // …) keeps a number shorter than four digits whole instead of throwing. A null
                // number throws on Length and is caught below.
                string maskedCardNumber = GetCardBrand(cardNumber) + " - " + cardNumber.Substring(Max(0, cardNumber.Length - 4));
                // The token is a fresh random GUID in 32 hex digits with no hyphens, not derived
                // from the card.
                CardInformation cardInformation = new CardInformation
                {
                    CardToken = Guid.NewGuid().ToString("N"),
                    MaskedCardNumber = maskedCardNumber
                };

                List<CardInformation> cards;
                string storedCards = await SecureStorage.GetAsync("Card_token");
                if (string.IsNullOrEmpty(storedCards))
                {
                    cards = new List<CardInformation>();
                }
                else
                {
                    cards = JsonConvert.DeserializeObject<List<CardInformation>>(storedCards);
                }

                // Existing entries are kept and the new one is appended without any duplicate
                // check.
                cards.Add(cardInformation);
                string serializedCards = JsonConvert.SerializeObject(cards);
                await SecureStorage.SetAsync("Card_token", serializedCards);
            }
            catch (Exception)
            {
            }
        }

        string GetCardBrand(string number)
        {
            if (string.IsNullOrEmpty(number))
            {
                return "";
            }

            // Only hyphens are stripped. The checks run in order and the first matching pattern
            // wins, with Visa returned as a literal and the other brands as resource strings.
            string digits = number.Replace("-", string.Empty);
            if (BaseCardValidator.visaRegex.IsMatch(digits))
            {
                return "Visa";
            }
            if (BaseCardValidator.amexRegex.IsMatch(digits))
            {
                return AppResources.CardAmex;
            }
            if (BaseCardValidator.masterRegex.IsMatch(digits))
            {
                return AppResources.CardMasterCard;
            }
            if (BaseCardValidator.dinnersRegex.IsMatch(digits))
            {
                return AppResources.CardDinners;
            }
            if (BaseCardValidator.discoverRegex.IsMatch(digits))
            {
                return AppResources.CardDiscover;
            }
            if (BaseCardValidator.jcbRegex.IsMatch(digits))
            {
                return AppResources.CardJCB;
            }
            return AppResources.CardNotFound;
        }

        async void MenuItem_OnClicked(object sender, EventArgs e)
        {
            try
            {
                PayCard payCard = await CrossPayCards.Current.ScanAsync();
                // A null result leaves the model unchanged, and any scan exception is ignored.
                if (payCard != null)
                {
                    ((PayCardDemoModel)BindingContext).CardNumber = payCard.CardNumber;
                    ((PayCardDemoModel)BindingContext).cardExpirationDate = payCard.ExpirationDate;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
