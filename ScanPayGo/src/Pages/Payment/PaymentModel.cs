/*
 * Payment-page view model that keeps the bindable UI state for paying an order and posts the order
 * once a payment is chosen. Card payments are a two-step path: CardPayment builds an OrderPayment,
 * either simulated or through an LSPay checkout, and the caller passes it to PostOrderWithCard.
 * Loyalty payment relies on the point rate and balance that PayWithLoyaltyPointsAvailability loads
 * beforehand. Braintree drop-in and platform payments report back through events attached in
 * Subscribe, and their success handlers post the order and open the checkout-completed page. The
 * posting paths share the order field and store their result in salesEntry, which CheckOrder later
 * reads; isMakingPayment stops Subscribe and Unsubscribe from changing handlers while a platform
 * payment is pending.
 */
using LSPay.Client;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;
using MelriVik.Omni.Domain.Services.Loyalty.Baskets;
using MelriVik.Omni.Domain.Services.Loyalty.MemberContacts;
using MelriVik.Omni.Domain.Services.Loyalty.Transactions;
using MelriVik.Omni.Domain.Services.ScanPayGo.Payment;
using MelriVik.Omni.Domain.Services.ScanPayGo.Security;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using ScanPayGo.Pages.Base;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace ScanPayGo.Pages.Payment
{
    /// <summary>
    /// Settable bound properties raise NotifyPropertyChanged so the page refreshes; computed ones
    /// such as HasCardsSaved or CardOneIsVisible are refreshed by notifications raised from the
    /// setters they depend on.
    /// </summary>
    public class PaymentModel : BaseModel
    {
        /// <summary>
        /// Resolved through DependencyService in the constructor; its result events reach this
        /// model only after Subscribe.
        /// </summary>
        private IBraintreePaymentService brainTreePaymentService = null;
        private BasketService basketService = null;
        /// <summary>
        /// The order being paid. Each posting method writes contact data, OrderType and
        /// OrderPayments into this object before sending it.
        /// </summary>
        private Order order = null;
        /// <summary>
        /// Result of the most recent OrderCreateAsync. CheckOrder reads its Id and StoreId, so it
        /// needs an order to have been posted first.
        /// </summary>
        private SalesEntry salesEntry = null;
        private MemberContactService memberContactService = null;
        private SecurityService securityService;
        /// <summary>
        /// Created on first use by LsPayClient and then reused.
        /// </summary>
        private LSPayClient lsPayClient;
        private bool lsPayWebViewIsVisible;
        private string lsPayWebViewUrl;
        private bool allowPayingWithCard;        
        private bool allowPayingWithLoyaltyPoints;
        private bool allowPayingAtPos;       
        private bool isLoading = false;
        private decimal memberPoints;
        private long memberBalance;
        private Color buttonColor;
        private Color textColor;
        /// <summary>
        /// cardOne and cardTwo hold the first two saved cards from LoadCards; when selectedCard is
        /// 0 CardPayment uses cardOne, and any other value uses cardTwo.
        /// </summary>
        private CardInformation cardOne = null;
        private CardInformation cardTwo = null;
        private int selectedCard = 0;
        private bool showAddCard = false;
        private bool showPayWithCard;
        private string cardNumber;
        private string cardExpirationDate;
        private string cardCvv;
        private bool showPaymentOptions;

        public LSPayClient LsPayClient
		{
            get
			{
                // The client is built from the setup's LSPay address and port only once, so the
                // UrlGenerated handler is attached a single time for the life of this model.
                if (lsPayClient == null)
				{
                    lsPayClient = new LSPayClient(AppData.ScanPayGoAppSetup.LsPayServiceIpAddress, AppData.ScanPayGoAppSetup.LsPayServicePort);
                    // Any URL the ECOM client generates is shown in the page's web view by
                    // LsPayClientOnUrlGenerated.
                    lsPayClient.ECOM.UrlGenerated += LsPayClientOnUrlGenerated;
                }

                return lsPayClient;
			}
		}

        public bool LsPayWebViewIsVisible
        {
            get => lsPayWebViewIsVisible;
            set
			{
                lsPayWebViewIsVisible = value;
                NotifyPropertyChanged();
            }
        }
        
        public string LsPayWebViewUrl
        {
            get => lsPayWebViewUrl;
            set
			{
                lsPayWebViewUrl = value;
                NotifyPropertyChanged();
            }
        } 
		
        /// <summary>
        /// Filled from the platform payment's ButtonText in InitiatePlatformPayment.
        /// </summary>
        String platformPaymentName; 

        public string PlatformPaymentName
        {
            get => platformPaymentName;
            set
            {
                platformPaymentName = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Remains null unless the setup enables platform payment and DependencyService returns an
        /// implementation.
        /// </summary>
        private IPlatformPayment platformPayment = null;

        public CardInformation CardOne
        {
            get
            {
                return cardOne;
            }
            set
            {
                // The three extra notifications refresh the computed properties that depend on the
                // saved cards.
                cardOne = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("HasCardsSaved");
                NotifyPropertyChanged("PayOrAddCard");
                NotifyPropertyChanged("CardOneIsVisible");
            }
        }

        public CardInformation CardTwo
        {
            get
            {
                return cardTwo;
            }
            set
            {
                // Same dependent notifications as CardOne, but for the second card's visibility.
                cardTwo = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("HasCardsSaved");
                NotifyPropertyChanged("PayOrAddCard");
                NotifyPropertyChanged("CardTwoIsVisible");
            }
        }

        public int SelectedCard
        {
            get
            {
                return selectedCard;
            }
            set
            {
                selectedCard = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasCardsSaved
        {
            get
            {
                // Reads stored preferences on each get instead of CardOne or CardTwo, so the card
                // setters only prompt the page to read it again.
                return CardPreferenceUtils.HasSavedCards();
            }
        }

        #region Payment Properties
        public OneList Basket
        {
            // Passes AppData.Basket straight through; assigning has no effect.
            get => AppData.Basket;
            set { }
        }

        public Order Order
        {
            get => order;
            set
            {
                order = value;
                NotifyPropertyChanged();
            }
        }

        public Color ButtonColor
        {
            get => buttonColor;
            set
            {
                buttonColor = value;
                NotifyPropertyChanged();
            }
        }

        public Color TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                NotifyPropertyChanged();
            }
        }
              

        public SalesEntry SalesEntry
        {
            get => salesEntry;
            set
            {
                salesEntry = value;
                NotifyPropertyChanged();
            }
        }

        public decimal MemberPoints
        {
            get => memberPoints;
            set
            {
                memberPoints = value;
                NotifyPropertyChanged();
            }
        }

        public long MemberBalance
        {
            get => memberBalance;
            set
            {
                memberBalance = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllowPayingWithCard
        {
            get => allowPayingWithCard;
            set
            {
                allowPayingWithCard = value;
                NotifyPropertyChanged();
            }
        }
        private bool allowPlatformPayment;
        public bool AllowPlatformPayment
        {
            get => allowPlatformPayment;
            set
            {
                allowPlatformPayment = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllowPayingAtPos
        {
            get => allowPayingAtPos;
            set
            {
                allowPayingAtPos = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllowPayingWithLoyaltyPoints
        {
            get
            {
                // Guests never see the loyalty option, whatever the setup flag says.
                if (AppData.UserLoggedOn == null)
                {
                    return false;
                }
                return allowPayingWithLoyaltyPoints;
            }
            set
            {
                allowPayingWithLoyaltyPoints = value;
                NotifyPropertyChanged();
            }
        }

        public bool UserIsLoggedIn
        {
            get
            {
                if (AppData.UserLoggedOn == null)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                NotifyPropertyChanged();
            }
        }

        public bool CardOneIsVisible
        {
            get
            {
                return CardOne != null;
            }
        }

        public bool CardTwoIsVisible
        {
            get
            {
                return CardTwo != null;
            }
        }

        public bool ShowAddCard
        {
            get { return showAddCard; }
            set 
            { 
                showAddCard = value; 
                NotifyPropertyChanged(); 
            }
        }

        public bool ShowPayWithCard
        {
            get { return showPayWithCard; }
            set 
            {
                showPayWithCard = value; 
                NotifyPropertyChanged();
            }
        }

        public string CardNumber
        {
            get => cardNumber; set
            {
                cardNumber = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Removes dashes and spaces, so "4111-1111 1111" becomes "411111111111".
        /// </summary>
        public string CardNumberDigits
        {
            get
            {
                return cardNumber.Replace("-", string.Empty).Replace(" ", string.Empty);
            }
        }

        public string CardExpirationDate
        {
            get => cardExpirationDate; set
            {
                // The previous value is needed to tell typing forward apart from deleting.
                string oldDate = cardExpirationDate ?? string.Empty;
                cardExpirationDate = value;
                // A null value is stored and announced without any formatting.
                if (cardExpirationDate == null)
                {
                    NotifyPropertyChanged();
                    return;
                }
                // Typing the second digit appends the slash: going from "1" to "12" gives "12/".
                // Deleting from "12/" back to "12" leaves it as "12", because the old value ends
                // with "/", so backspace still works.
                if (value.Length == 2 && !oldDate.EndsWith("/"))
                {
                    cardExpirationDate += "/";
                }
                // A three-character value entered over a value without a slash, such as "123"
                // pasted over "", becomes "12/3".
                if (value.Length == 3 && !oldDate.Contains("/"))
                {
                    cardExpirationDate = cardExpirationDate.Insert(2, "/");
                    NotifyPropertyChanged();
                    return;
                }
                NotifyPropertyChanged();
            }
        }

        public string CardCvv
        {
            get => cardCvv; set
            {
                cardCvv = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowPaymentOptions
        {
            get { return showPaymentOptions; }
            set { showPaymentOptions = value; NotifyPropertyChanged(); }
        }

        public string PayOrAddCard
        {
            get
            {
                // The button reads "pay now" when cards are saved and "add card" otherwise.
                return HasCardsSaved ? AppResources.PaymentPage_PayNow : AppResources.PaymentPage_AddCard;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the services this model calls and sets the three allow flags from the bit flags
        /// in AllowedPaymentTypes. For example, flags holding CARD and POS enable card and in-store
        /// payment and leave loyalty off.
        /// </summary>
        public PaymentModel()
        {
            memberContactService = new MemberContactService();
            basketService = new BasketService(new BasketsRepository());
            securityService = new SecurityService(new Infrastructure.Data.Omniservice.ScanPayGo.Security.SecurityRepository());

            brainTreePaymentService = DependencyService.Get<IBraintreePaymentService>();
            if (AppData.ScanPayGoAppSetup.EnablePlatformPayment)
            {
                InitiatePlatformPayment();
            }

            AllowPayingWithCard = AppData.ScanPayGoAppSetup.AllowedPaymentTypes.HasFlag(ScanPayGoPaymentType.CARD);
            AllowPayingWithLoyaltyPoints = AppData.ScanPayGoAppSetup.AllowedPaymentTypes.HasFlag(ScanPayGoPaymentType.LOYALTY);
            AllowPayingAtPos = AppData.ScanPayGoAppSetup.AllowedPaymentTypes.HasFlag(ScanPayGoPaymentType.POS);
        }

        /// <summary>
        /// When DependencyService has no implementation, platformPayment stays null and
        /// AllowPlatformPayment keeps its default of false.
        /// </summary>
        private void InitiatePlatformPayment()
        {
            platformPayment = DependencyService.Get<IPlatformPayment>();

            if (platformPayment != null)
            {
                platformPayment.Init(AppData.ScanPayGoAppSetup);
                PlatformPaymentName = platformPayment.ButtonText;
                AllowPlatformPayment = true;
            }
        }

        /// <summary>
        /// Subscribes to payment event.
        /// Only subscribes if not making payment already
        /// </summary>
        public void Subscribe()
        {
            // While a platform payment is pending, the call is skipped so the handlers already
            // attached stay in place. Calls that pass the guard add handlers again, and C# events
            // keep duplicates, so pairing each call with Unsubscribe keeps one handler per event.
            if (!isMakingPayment)
            {
                brainTreePaymentService.OnDropUISuccessful += OnDropUISuccessful;
                brainTreePaymentService.OnTokenizationError += OnDropUIError;
                if (platformPayment != null)
                {
                    platformPayment.OnPaymentSuccessful += PlatformPaymentOnOnPaymentSuccessful;
                    platformPayment.OnTokenizationError += PlatformPaymentOnOnTokenizationError;
                    platformPayment.OnTokenizationCancelled += PlatformPaymentOnOnTokenizationCancelled;
                }
            }
        }

        /// <summary>
        /// Unsubscribes to payment event.
        /// Only unsubscribes if not making payment already
        /// </summary>
        public void Unsubscribe()
        {
            // Skipped during a pending platform payment, so its success, error or cancel event can
            // still reach this model; those handlers clear the flag.
            if (!isMakingPayment)
            {
                brainTreePaymentService.OnDropUISuccessful -= OnDropUISuccessful;
                brainTreePaymentService.OnTokenizationError -= OnDropUIError;
                if (platformPayment != null)
                {
                    platformPayment.OnTokenizationError -= PlatformPaymentOnOnTokenizationError;
                    platformPayment.OnPaymentSuccessful -= PlatformPaymentOnOnPaymentSuccessful;
                    platformPayment.OnTokenizationCancelled -= PlatformPaymentOnOnTokenizationCancelled;
                }
            }
        }

        /// <summary>
        /// An async void method, so callers cannot await it. An empty or null list changes nothing,
        /// and a single card leaves CardTwo as it was.
        /// </summary>
        public async void LoadCards()
        {
            List<CardInformation> cards = await CardPreferenceUtils.GetCardInfo();

            if (cards != null && cards.Count > 0)
            {
                CardOne = cards[0];
                if (cards.Count > 1)
                {
                    CardTwo = cards[1];
                }
            }
        }

        public async void AddCard()
        {
            // The simulated method switches to the inline card-entry form; any other method opens
            // the LSPay add-card page.
            if (AppData.ScanPayGoAppSetup.CardPaymentMethod == ScanPayGoCardPaymentMethod.SIMULATED)
            {
                ShowPayWithCard = false;
                ShowAddCard = true;
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.LsPayAddCardPage));
            }
        }

        /// <summary>
        /// Set by PayWithPlatformPayment and cleared by whichever of the three platform result
        /// handlers runs.
        /// </summary>
        private bool isMakingPayment;

        /// <summary>
        /// Returns the OrderPayment to pass to PostOrderWithCard, or null after an error has been
        /// shown. A CardPaymentMethod that is neither SIMULATED nor LSPAY also returns null,
        /// without a message.
        /// </summary>
        public async Task<OrderPayment> CardPayment(CardInformation card = null)
        {
            OrderPayment orderPayment = null;

            IsLoading = true;

            try
            {
                // With no card given, the selected slot is used. If that slot is empty, card stays
                // null and reading its fields throws; the outer catch reports this and the method
                // returns null.
                if (card == null)
                {
                    if (SelectedCard == 0)
                        card = cardOne;
                    else card = cardTwo;
                }

                if (AppData.ScanPayGoAppSetup.CardPaymentMethod == ScanPayGoCardPaymentMethod.SIMULATED)
                {
                    // Builds a payment from fixed demo values and the order total, then waits
                    // three seconds before returning it.
                    orderPayment = new OrderPayment();
                    orderPayment.Amount = order.TotalAmount;
                    orderPayment.AuthorizationCode = "Demo Payment Auth Code 01234567890123456789";
                    orderPayment.CardNumber = card.MaskedCardNumber;
                    orderPayment.EFTCardType = "Demo Card Type";
                    orderPayment.CurrencyFactor = 1;
                    orderPayment.CurrencyCode = "";
                    orderPayment.PaymentType = MelriVik.Omni.Domain.DataModel.Base.SalesEntries.PaymentType.Income;
                    orderPayment.TenderType = "1";

                    await Task.Delay(3000);
                }
                else if (AppData.ScanPayGoAppSetup.CardPaymentMethod == ScanPayGoCardPaymentMethod.LSPAY)
                {
                    LSPay.Domain.CurrencyCode lsPayCurrency = LSPay.Domain.CurrencyCode.Unknown;

                    string customerId = await CardPreferenceUtils.GetCustomerId();

                    try
                    {
                        // Any failure here, including a store without a currency, shows the
                        // no-currency message and returns null. The finally block still resets
                        // IsLoading.
                        var currencyCode = AppData.ScanPayGoStore.Currency.Id;
                        var currencyService = new CurrencyService();
                        lsPayCurrency = currencyService.GetCurrencyCode(currencyCode);
                    }
                    catch (Exception)
                    {
                        HandleUiException(AppResources.ResourceManager.GetString("Error_NoCurrencyOnStore"));
                        return null;
                    }

                    try
                    {
                        // Selects the configured LSPay plugin on the client before asking for a
                        // checkout.
                        await LsPayClient.SelectAsync(AppData.ScanPayGoAppSetup.LsPayPluginId);

                        // The nested Customer initializer has no new, so it assigns PSPCustomerID
                        // on the Customer object the request already holds.
                        LSPay.Domain.ECOM.CheckoutResponse response = await LsPayClient.ECOM.CheckoutAsync(new LSPay.Domain.ECOM.CheckoutRequest
                        {
                            Amount = order.TotalAmount,
                            CardToken = card.CardToken,
                            CurrencyCode = lsPayCurrency,
                            Customer =
                            {
                                PSPCustomerID = customerId
                            }
                        });

                        // Only a Completed status produces a payment, with the LSPay transaction
                        // ID stored as its authorization code. Any other status shows the response
                        // message and leaves the result null.
                        if (response.Status == LSPay.Domain.ECOM.Status.Completed)
                        {
                            orderPayment = new OrderPayment();
                            orderPayment.Amount = order.TotalAmount;
                            orderPayment.AuthorizationCode = response.Payment.TransactionID;
                            orderPayment.CardNumber = card.MaskedCardNumber;
                            orderPayment.EFTCardType = card.CardIssuer;
                            orderPayment.CurrencyFactor = 1;
                            orderPayment.CurrencyCode = "";
                            orderPayment.PaymentType = MelriVik.Omni.Domain.DataModel.Base.SalesEntries.PaymentType.Income;
                            orderPayment.TenderType = "1";
                        }
                        else
                        {
                            HandleUiException(response.Message);
                        }
                    }
                    catch (Exception x)
                    {
                        HandleUiException(x);
                    }
                }
            }
            catch (Exception x)
            {
                HandleUiException(x);
            }
            finally
            {
                IsLoading = false;
            }

            return orderPayment;
        }

        /// <summary>
        /// Raised by the LSPay client; sets the bound URL first, then makes the web view visible.
        /// </summary>
        private void LsPayClientOnUrlGenerated(string url)
        {
            LsPayWebViewUrl = url;
            LsPayWebViewIsVisible = true;
        }

        /// <summary>
        /// Posts the order with the single payment from CardPayment. It returns true on success and
        /// false after showing the card-payment error.
        /// </summary>
        public async Task<bool> PostOrderWithCard(OrderPayment orderPayment)
        {
            IsLoading = true;

            try
            {
                List<OrderPayment> orderPayments = new List<OrderPayment>();

                // Guests get only a fixed contact name. A signed-in user supplies the contact id,
                // name and the id of their first card.
                if (AppData.UserLoggedOn == null)
                {
                    order.ContactName = "ScanPayGo Guest";
                }
                else
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                }

                orderPayments.Add(orderPayment);

                order.OrderType = OrderType.PickUp;
                order.OrderPayments = orderPayments;
                // Assigned to the field, not the property, so no change notification is raised for
                // SalesEntry.
                salesEntry = await basketService.OrderCreateAsync(order);
                return true;
            }
            catch (Exception x)
            {
                HandleUiException(x, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_PayCardMessage"));
            }
            finally
            {
                IsLoading = false;
            }
            return false;
        }

        /// <summary>
        /// Depends on an earlier successful post. If salesEntry is null, the exception is shown and
        /// the method returns false.
        /// </summary>
        public async Task<bool> CheckOrder()
        {
            IsLoading = true;

            try
            {
                //Call service to verify if order from an approved source
                return await securityService.SecurityCheckProfileAsync(salesEntry.Id, salesEntry.StoreId);
            }
            catch (Exception ex)
            {
                HandleUiException(ex);
                return false;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Posts the order with no payments, for paying later. Unlike the other posting paths, it
        /// sets the SalesEntry property and so raises a notification. IsLoading is reset on both
        /// exits instead of in a finally block.
        /// </summary>
        public async Task<bool> PostOrderWithoutPayment()
        {
            IsLoading = true;
            try
            {
                if (AppData.UserLoggedOn == null)
                {
                    order.ContactName = "ScanPayGo Guest";
                }
                else
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                }
                order.OrderType = OrderType.PickUp;
                SalesEntry = await basketService.OrderCreateAsync(order);
                IsLoading = false;
                return true;
            }
            catch (Exception x)
            {
                HandleUiException(x, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_PaymentPostingOrderMessage"));
            }

            IsLoading = false;
            return false;
        }

        /// <summary>
        /// MemberPoints is the point rate and MemberBalance the points held. For example, a total
        /// of 50 at a rate of 0.5 needs 100 points. A balance of 120 posts a tender "3" payment of
        /// 100 in "LOY" with CurrencyFactor 0.5, while a balance of 80 shows an alert listing 80
        /// and 100 and returns false.
        /// </summary>
        public async Task<bool> PostOrderWithLoyaltyPoints()
        {
            IsLoading = true;

            try
            {
                // Needs a signed-in user and a nonzero rate. A null user or a rate of 0, which
                // makes the decimal division throw, ends in the catch with the loyalty error and a
                // false result.
                if (MemberBalance >= (order.TotalAmount / MemberPoints))
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                    order.OrderType = OrderType.PickUp;
                    List<OrderPayment> orderPayments = new List<OrderPayment>();
                    var orderPayment = new OrderPayment();
                    orderPayment.TenderType = "3";
                    orderPayment.CurrencyCode = "LOY";
                    orderPayment.Amount = order.TotalAmount / MemberPoints;
                    orderPayment.CardNumber = AppData.UserLoggedOn.Cards[0].Id;
                    orderPayment.CurrencyFactor = MemberPoints;
                    orderPayment.PaymentType = MelriVik.Omni.Domain.DataModel.Base.SalesEntries.PaymentType.Income;
                    orderPayments.Add(orderPayment);
                    order.OrderPayments = orderPayments;

                    salesEntry = await basketService.OrderCreateAsync(order);
                }
                else
                {
                    var loyaltyPointsNeeded = (order.TotalAmount / MemberPoints);
                    await Application.Current.MainPage.DisplayAlert(AppResources.ResourceManager.GetString("PaymentPage_NotEnoughLoyaltyPointsTitle"),
                        string.Format(AppResources.ResourceManager.GetString("PaymentPage_NotEnoughLoyaltyPointsMessage"), MemberBalance, loyaltyPointsNeeded),
                                                                      AppResources.ResourceManager.GetString("App_Ok"));
                    return false;
                }

                return true;
            }
            catch (Exception x)
            {
                HandleUiException(x, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_PaymentLoyaltyPointsMessage"));
            }
            finally
            {
                IsLoading = false;
            }
            return false;
        }

        /// <summary>
        /// Loads the point rate for everyone but the balance only for a signed-in user. Because
        /// this is async void, PostOrderWithLoyaltyPoints uses whatever values have arrived by the
        /// time it runs.
        /// </summary>
        public async void PayWithLoyaltyPointsAvailability()
        {
            try
            {
                MemberPoints = await memberContactService.GetPointRateAsync(new MemberRepository());

                if (AppData.UserLoggedOn != null)
                {
                    MemberBalance = await memberContactService.MemberContactGetPointBalanceAsync(new MemberRepository(), AppData.UserLoggedOn.Cards[0].Id);
                }
            }
            catch (Exception x)
            {
                HandleUiException(x, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_PaymentLoyaltyPointsMessage"));
            }
        }

        /// <summary>
        /// Gets a Braintree client token, reusing the stored customer id or an empty one, saves the
        /// returned customer id, then opens the drop-in UI. The result arrives through
        /// OnDropUISuccessful or OnDropUIError only if Subscribe was called.
        /// </summary>
        public async void BrainTreePayment()
        {
            IsLoading = true;
            ClientToken clientToken;
            try
            {
                var tranService = new TransactionService(new TransactionRepository());

                //If we already have a saved ID, we just reuse it (needed for the Saved Cards workflow)
                string savedCustomerId = PreferenceUtils.GetString(PreferenceUtils.BrainTreeCustomerId, "");

                clientToken = await tranService.PaymentClientTokenGetAsync(savedCustomerId);

                PreferenceUtils.SetString(PreferenceUtils.BrainTreeCustomerId, clientToken.CustomerId);
            }
            catch (Exception x)
            {
                HandleUiException(x);
                return;
            }
            finally
            {
                // This runs before the drop-in is shown, so the loading indicator is already off
                // while the user interacts with it.
                IsLoading = false;
            }

            try
            {
                await brainTreePaymentService.ShowDropUI(clientToken.Token, 200d, "YOUR_BRAINTREE_MERCHANT_ID", 1234);
            }
            catch (TaskCanceledException)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Processing was cancelled", "Ok");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to process payment", "Ok");
            }
        }

        /// <summary>
        /// Posts the order with the drop-in nonce as the token and the order total as the amount,
        /// then opens the completed page with the new sales entry.
        /// </summary>
        private async void OnDropUISuccessful(object sender, DropUIResult e)
        {
            IsLoading = true;
            try
            {
                if (AppData.UserLoggedOn == null)
                {
                    order.ContactName = "ScanPayGo Guest";
                }
                else
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                }

                order.OrderType = OrderType.PickUp;
                List<OrderPayment> orderPayments = new List<OrderPayment>();
                var orderPayment = new OrderPayment();
                orderPayment.TenderType = "1";
                orderPayment.Amount = order.TotalAmount;
                orderPayment.TokenNumber = e.Nonce;
                orderPayment.CardType = e.Type;
                orderPayment.PaymentType = MelriVik.Omni.Domain.DataModel.Base.SalesEntries.PaymentType.Income;
                orderPayments.Add(orderPayment);
                order.OrderPayments = orderPayments;
                salesEntry = await basketService.OrderCreateAsync(order);

                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { salesEntry }));
            }
            catch (Exception x)
            {
                HandleUiException(x);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void OnDropUIError(object sender, string message)
        {
            // BeginInvokeOnMainThread makes the alert run on the UI thread whichever thread raised
            // the event.
            Application.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(
                   AppResources.ResourceManager.GetString("BaseModel_GenericError"),
                   message,
                   AppResources.ResourceManager.GetString("App_Ok"));
            });
        }

        public void PayWithPlatformPayment()
        {
            // The flag is set before MakePayment so that Unsubscribe calls while the platform
            // sheet is open leave the result handlers attached.
            isMakingPayment = true;
            platformPayment.MakePayment(order.TotalAmount);
        }

        private async void PlatformPaymentOnOnPaymentSuccessful(object sender, OnPaymentSuccessEventArgs e)
        {
            // Clears the pending flag first so that later Subscribe and Unsubscribe calls take
            // effect again, then posts the order with the platform token and card network.
            isMakingPayment = false;
            IsLoading = true;
            try
            {
                if (AppData.UserLoggedOn == null)
                {
                    order.ContactName = "ScanPayGo Guest";
                }
                else
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                }

                order.OrderType = OrderType.PickUp;
                List<OrderPayment> orderPayments = new List<OrderPayment>();
                var orderPayment = new OrderPayment();
                orderPayment.TenderType = "1";
                orderPayment.Amount = order.TotalAmount;
                orderPayment.TokenNumber =  e.Token;
                orderPayment.CardType = e.CardNetwork;
                orderPayment.PaymentType = MelriVik.Omni.Domain.DataModel.Base.SalesEntries.PaymentType.Income;
                orderPayments.Add(orderPayment);
                order.OrderPayments = orderPayments;

                salesEntry = await basketService.OrderCreateAsync(order);

                await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.CheckoutCompletedPage, new object[] { salesEntry }));
            }
            catch (Exception x)
            {
                HandleUiException(x);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void PlatformPaymentOnOnTokenizationError(object sender, string e)
        {
            // Ends the pending state and shows the platform's error message.
            isMakingPayment = false;
            HandleUiException(e);
        }

        private void PlatformPaymentOnOnTokenizationCancelled(object sender, EventArgs e)
        {
            // Cancelling only ends the pending state; nothing is posted and no message is shown.
            isMakingPayment = false;
        }

        /// <summary>
        ///     Method to confirm the user using biometric authentication
        /// </summary>
        public async Task<bool> BioAuth()
        {
            var availabilityResult = await CrossFingerprint.Current.GetAvailabilityAsync(true);
            // Devices without available biometrics return true, so callers go ahead without a
            // check. Otherwise the result is whether the user passed the prompt.
            if (availabilityResult == FingerprintAvailability.Available)
            {
                var request = new AuthenticationRequestConfiguration(
                    AppResources.ResourceManager.GetString("PaymentPage_AuthRequestTitle"),
                    AppResources.ResourceManager.GetString("PaymentPage_AuthRequestMessage"));

                var result = await CrossFingerprint.Current.AuthenticateAsync(request);

                return result.Authenticated;
            }

            return true;
        }
        #endregion

    }
}
