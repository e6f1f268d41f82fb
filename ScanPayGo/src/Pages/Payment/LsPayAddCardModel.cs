/*
 * Registers a payment card through an LS Pay client. The constructor opens the client and listens
 * for generated URLs, and each URL it receives is copied into the bindable Url property.
 * LoadPaymentPage selects the configured plugin, reads the redirect address from the plugin
 * settings, and requests a new payment method for the current customer. It then passes any
 * returned card details to CardPreferenceUtils. Finally it pops the page if that page is still on
 * top. RedirectUrl is the state it shares with the page, which closes itself when its web view
 * reaches that address.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LSPay.Client;
using ScanPayGo.Pages.Base;
using LSPay.Domain.ECOM;
using LSPay.Domain.ExternalAccessoryManagement;
using MelriVik.Omni.Domain.DataModel.Loyalty.Periodic;
using MelriVik.Omni.Domain.DataModel.ScanPayGo;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils;
using ScanPayGo.Utils;
using Xamarin.Forms;
using CardInformation = MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment.CardInformation;
using ECOMCustomer = LSPay.Domain.ECOM.Customer;
using ECOMPaymentMethodRequest = LSPay.Domain.ECOM.PaymentMethodRequest;

namespace ScanPayGo.Pages.Payment
{
    public class LsPayAddCardModel : BaseModel
    {
        private LSPayClient client;
        /// <summary>
        /// Stays null until the settings contain a string RedirectUrl value. The page compares each
        /// finished web view navigation against it.
        /// </summary>
        public string RedirectUrl { get;private set; }
      
        private string url;
        public string Url 
        {  
            get { return url; } 
            set
            { 
                url = value; 
                // Raising the change lets a binding on Url, such as the web view source, load the
                // newly generated address.
                NotifyPropertyChanged("Url");
            }
        }


        public LsPayAddCardModel()
        {
            client = new LSPayClient(ScanPayGoAppData.AppSetup.LsPayServiceIpAddress, ScanPayGoAppData.AppSetup.LsPayServicePort);
            // The handler is attached here, before any call LoadPaymentPage makes, so a URL raised
            // during the add-card request is not missed.
            client.ECOM.UrlGenerated += ECOMOnUrlGenerated;
        }

        void ECOMOnUrlGenerated(string url)
        {
            Url = url;
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Every failure inside the try is shown
        /// through HandleUiException, and the pop check still runs afterwards.
        /// </summary>
        public async void LoadPaymentPage()
        {
            try
            {
                await client.SelectAsync(ScanPayGoAppData.AppSetup.LsPayPluginId);
                var settings = await client.EAM.GetAllSettingsAsync();
                // A setting that is missing, or whose value is not a string, leaves RedirectUrl
                // unchanged.
                var redirectUrl = settings.FirstOrDefault(x => x.Key == SettingType.RedirectUrl);
                if (redirectUrl != null&&redirectUrl.Value is string)
                {
                    RedirectUrl = (string) redirectUrl.Value;
                }

                var customerId = await CardPreferenceUtils.GetCustomerId();
                // Without a logged-on user, the request names the customer "Guest" but still sends
                // the id from CardPreferenceUtils.
                var customerName = "Guest";
                if (AppData.UserLoggedOn != null)
                {     
                    customerName= AppData.UserLoggedOn.Name;
                }
                var paymentResponse = await client.ECOM.AddPaymentMethodAsync(new ECOMPaymentMethodRequest{Customer = new ECOMCustomer{Name = customerName,PSPCustomerID = customerId} });
                await SaveCardInformation(paymentResponse);

            }
            catch (Exception exp)
            {
                // Any error from plugin selection, settings, the add-card request or saving ends
                // up here, and no card is stored after it.
                HandleUiException(exp);
            }
            // The card page may have closed itself at the redirect address already.
            if (Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault()?.BindingContext == this)
                await Application.Current.MainPage.Navigation.PopAsync();
        }
        
             
        /// <summary>
        /// The customer id falls back to an empty string when the response has no Customer. Nothing
        /// is saved when the response has no Card.
        /// </summary>
        public async Task SaveCardInformation(PaymentMethodResponse paymentMethod)
        {
            string customerId = string.Empty;
            if (paymentMethod.Customer != null)
            {
                customerId = paymentMethod.Customer.PSPCustomerID;
            }
            if (paymentMethod.Card != null)
            {
                var cardInfo = new CardInformation();
                cardInfo.CardToken = paymentMethod.Card.CardToken;
                cardInfo.MaskedCardNumber = paymentMethod.Card.MaskedCardNumber;
                cardInfo.CardIssuer = paymentMethod.Card.CardIssuer;
                cardInfo.ExpiryDate = paymentMethod.Card.CardExpiryDate;
                await CardPreferenceUtils.AddCardInfo(ScanPayGoAppData.AppSetup, cardInfo,customerId);
            }
        
        }
    }
}
