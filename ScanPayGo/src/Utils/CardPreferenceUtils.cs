/*
 * Keeps up to two saved payment cards, stored as JSON, and a customer id in secure storage, tied
 * to the card payment method and LsPayPluginId from the setup that saved them. AddCardInfo wipes
 * everything saved when the setup's method or plugin id differs from the stored ones, then puts
 * the new card in slot one and moves the previous slot-one card to slot two. GetCardInfo returns
 * slot one before slot two, newest first. DeleteCard matches by card token and moves slot two up
 * when slot one is removed, so slot one is filled whenever slot two is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ScanPayGo.Utils
{
    public class CardPreferenceUtils
    {
        private const string CardOne = "CardOne";
        private const string CardTwo = "CardTwo";
        private const string CustomerId = "CustomerId";
        private const string CardPaymentMethod = "CardPaymentMethod";
        private const string LsPayPluginId = "LsPayPluginId";

        public static void ClearSavedInfo()
        {
            SecureStorage.Remove(CardOne);
            SecureStorage.Remove(CardTwo);
            SecureStorage.Remove(CustomerId);
            SecureStorage.Remove(CardPaymentMethod);
            SecureStorage.Remove(LsPayPluginId);
        }

        public static async Task AddCardInfo(ScanPayGoSetup scanPayGoSetup, CardInformation cardInformation, string customerId)
        {
            string pluginId = await SecureStorage.GetAsync(LsPayPluginId);
            string storedCardPaymentMethodString = await SecureStorage.GetAsync(CardPaymentMethod);
            // With nothing stored the method counts as Adyen, so a first call with an Adyen setup
            // clears nothing.
            ScanPayGoCardPaymentMethod storedCardPaymentMethod = ScanPayGoCardPaymentMethod.Adyen;
            if (!string.IsNullOrEmpty(storedCardPaymentMethodString))
            {
                // The method is stored as its enum number, as written below.
                storedCardPaymentMethod = (ScanPayGoCardPaymentMethod)int.Parse(storedCardPaymentMethodString);
            }

            // E.g. stored LsPay with plugin "A" and a setup with LsPay and plugin "B" clears the
            // saved cards; a null plugin id in the setup is compared as an empty string.
            if (storedCardPaymentMethod != scanPayGoSetup.CardPaymentMethod ||
                (storedCardPaymentMethod == ScanPayGoCardPaymentMethod.LsPay && pluginId != (scanPayGoSetup.LsPayPluginId ?? string.Empty)))
            {
                // Also removes the method and plugin keys, which are written again right after.
                ClearSavedInfo();
            }

            await SecureStorage.SetAsync(CardPaymentMethod, ((int)scanPayGoSetup.CardPaymentMethod).ToString());

            // An empty string is stored for a null plugin id, and a null plugin id is compared as
            // "" above.
            if (scanPayGoSetup.LsPayPluginId == null)
            {
                await SecureStorage.SetAsync(LsPayPluginId, string.Empty);
            }
            else
            {

                await SecureStorage.SetAsync(LsPayPluginId, scanPayGoSetup.LsPayPluginId);
            }

            string cardInfoOne = await SecureStorage.GetAsync(CardOne);
            string information = JsonConvert.SerializeObject(cardInformation);
            if (string.IsNullOrEmpty(cardInfoOne))
            {
                await SecureStorage.SetAsync(CardOne, information);
            }
            else
            {
                // Any card already in slot two is overwritten, so at most two cards are kept.
                await SecureStorage.SetAsync(CardTwo, cardInfoOne);
                await SecureStorage.SetAsync(CardOne, information);
            }

            // The customer id is replaced on every call.
            await SecureStorage.SetAsync(CustomerId, customerId);
        }

        public static async Task<List<CardInformation>> GetCardInfo()
        {
            List<CardInformation> cards = new List<CardInformation>();

            string cardInfoOne = await SecureStorage.GetAsync(CardOne);
            if (!string.IsNullOrEmpty(cardInfoOne))
            {
                var cardInformationOne = JsonConvert.DeserializeObject<CardInformation>(cardInfoOne);
                cards.Add(cardInformationOne);
            }

            string cardInfoTwo = await SecureStorage.GetAsync(CardTwo);
            if (!string.IsNullOrEmpty(cardInfoTwo))
            {
                var cardInformationTwo = JsonConvert.DeserializeObject<CardInformation>(cardInfoTwo);
                cards.Add(cardInformationTwo);
            }

            return cards;
        }

        public static async Task<string> GetCustomerId()
        {
            return await SecureStorage.GetAsync(CustomerId);
        }

        /// <summary>
        /// Waits on the asynchronous read to answer synchronously; only slot one is checked, since
        /// slot two is never filled while slot one is empty.
        /// </summary>
        public static bool HasSavedCards()
        {
            var cardInfoOne = SecureStorage.GetAsync(CardOne).Result;
            if (string.IsNullOrEmpty(cardInfoOne))
            {
                return false;
            }

            return true;
        }

        public static async Task DeleteCard(CardInformation card)
        {
            if (card == null)
            {
                return;
            }

            string cardInfoOne = await SecureStorage.GetAsync(CardOne);
            string cardInfoTwo = await SecureStorage.GetAsync(CardTwo);

            if (!string.IsNullOrEmpty(cardInfoOne))
            {
                var cardInformationOne = JsonConvert.DeserializeObject<CardInformation>(cardInfoOne);
                // Cards are matched by CardToken only; the null check covers stored JSON that
                // deserializes to null.
                if (cardInformationOne?.CardToken == card.CardToken)
                {
                    if (string.IsNullOrEmpty(cardInfoTwo))
                    {
                        SecureStorage.Remove(CardOne);
                    }
                    else
                    {
                        SecureStorage.Remove(CardTwo);
                        // Moves the second card up so slot one stays filled.
                        await SecureStorage.SetAsync(CardOne, cardInfoTwo);
                    }
                    // Stops at the first match, so a slot-two card with the same token is kept.
                    return;
                }
            }

            if (!string.IsNullOrEmpty(cardInfoTwo))
            {
                var cardInformationTwo = JsonConvert.DeserializeObject<CardInformation>(cardInfoTwo);
                if (cardInformationTwo?.CardToken == card.CardToken)
                {
                    SecureStorage.Remove(CardTwo);
                }
            }
        }
    }
}
