/*
 * Holds the bindable state for a card payment screen: card fields, an order, the sales entry
 * created from it, a loading flag and the purchase button text. PostOrder fills the current order
 * with contact details and one payment of fixed values for the full total, and marks it
 * cash-and-carry. It then creates the order through the basket service and keeps the returned
 * sales entry. CheckOrder runs the security profile check on that sales entry's id and store, so a
 * sales entry has to be set, by PostOrder or the SalesEntry setter, before it is called. Both
 * methods set IsLoading for the duration of their work.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.Security;
using MelriVik.Omni.Domain.Services.Loyalty.Baskets;
using MelriVik.Omni.Domain.Services.ScanPayGo.Security;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Baskets;
using ScanPayGo.Pages.Base;
using ScanPayGo.Pages.Payment;
using ScanPayGo.Strings;
using ScanPayGo.Utils;

namespace ScanPayGo.Pages.Payment
{
    class PayCardDemoModel : BaseModel
    {
        BasketService basketService;
        SecurityService securityService;
        Order order;
        SalesEntry salesEntry;
        /// <summary>
        /// These public fields back the card properties. Writing a field directly skips the change
        /// notification.
        /// </summary>
        public string cardNumber;
        public string cardCvv;
        public string cardExpirationDate;

        #region P R O P E R T I E S
        public string CardNumber
        {
            get 
            { 
                return cardNumber; }
            set
            { 
                cardNumber = value; 
                NotifyPropertyChanged("CardNumber");
            }
        }

        public string CardCvv
        {
            get 
            { 
                return cardCvv; }
            set
            { 
                cardCvv = value; 
                NotifyPropertyChanged("CardCvv");
            }
        }

        public string CardExpirationDate
        {
            get 
            { 
                return cardExpirationDate; }
            set
            { 
                cardExpirationDate = value; 
                NotifyPropertyChanged("CardExpirationDate");
            }
        }

        public Order Order
        {
            get { return order; }
            set
            {
                order = value;
                // The button text is rebuilt from the new order's total. For example, a format of
                // "Pay {0}" with a TotalAmount of 12.5 gives "Pay 12.5". Because the setter reads
                // Order.TotalAmount, assigning null throws here.
                PurchaseButtonText = string.Format(AppResources.ResourceManager.GetString("PaymentPage_PayWithCardButton"), Order.TotalAmount); //formatting string dynamically
                NotifyPropertyChanged("Order");
            }
        }

        public SalesEntry SalesEntry
        {
            get { return salesEntry; }
            set
            {
                salesEntry = value;
                NotifyPropertyChanged("SalesEntry");
            }
        }

        private bool isLoading;
        public bool IsLoading
		{
            get { return isLoading; }
            set
            {
                isLoading = value;
                NotifyPropertyChanged("IsLoading");
            }
        }

        public string PurchaseButtonText
        {
            get { return purchaseButtonText; }
            set
            {
                purchaseButtonText = value;
                NotifyPropertyChanged("PurchaseButtonText");
            }
        }
        /// <summary>
        /// Starts empty, so the button shows no text until an Order is assigned.
        /// </summary>
        public string purchaseButtonText = "";



        #endregion

        public PayCardDemoModel()
        {
            basketService = new BasketService(new BasketsRepository());
            securityService = new SecurityService(new Infrastructure.Data.Omniservice.ScanPayGo.Security.SecurityRepository());
        }

        /// <summary>
        /// Returns whatever the security service reports. Any exception, including one caused by an
        /// unset sales entry, is shown to the user and the method returns true.
        /// </summary>
        public async Task<bool> CheckOrder()
        {
            IsLoading = true;

            try
            {
                return await securityService.SecurityCheckProfileAsync(salesEntry.Id, salesEntry.StoreId);

            }
            catch (Exception exc)
            {
                HandleUiException(exc);
                return true;
            }
            finally
            {
                IsLoading = false;
            }

        }

        public async Task<bool> PostOrder()
        {
            IsLoading = true;
            try
            {
                var orderPayments = new List<OrderPayment>();
                var orderPayment = new OrderPayment();
                // A guest order only gets a contact name. A logged-on user also supplies the
                // contact id and the id of their first card.
                if(AppData.UserLoggedOn==null)
                {
                    order.ContactName = "ScanPayGo Guest";
                }
                else
                {
                    order.ContactId = AppData.UserLoggedOn.Id;
                    // If the user's card list is empty, this throws. The catch below then shows
                    // the pay-card error and the method returns false.
                    order.CardId = AppData.UserLoggedOn.Cards[0].Id;
                    order.ContactName = AppData.UserLoggedOn.Name;
                }
                

                // The single payment covers the whole order total. Every other field is a fixed
                // literal.
                orderPayment.Amount = order.TotalAmount;
                orderPayment.AuthorizationCode = "123456";
                orderPayment.CardNumber = "45XX..5555";
                orderPayment.CardType = "VISA";
                orderPayment.CurrencyFactor = 1;
                orderPayment.ExternalReference = "MyRef123";
                orderPayment.PaymentType = PaymentType.Payment;
                orderPayment.PreApprovedValidDate = new DateTime(2030, 1, 1); 
                orderPayment.TenderType = "1";
                orderPayment.TokenNumber = "123456";
                orderPayment.CurrencyCode = "";

                orderPayments.Add(orderPayment);

                order.OrderType = MelriVik.Omni.Domain.DataModel.Loyalty.Orders.OrderType.CashAndCarry;
                order.OrderPayments = orderPayments;

                // The created sales entry replaces the stored one, so a later CheckOrder runs
                // against this order.
                salesEntry = await basketService.OrderCreateAsync(order);
                return true;

            }
            catch (Exception exc)
            {
                // The error is shown with the pay-card title and message from the resources.
                HandleUiException(exc, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_PayCardMessage"), "", null);
            }
            finally
            {
                IsLoading = false;
            }
            // This line is reached only after the catch has run; success returns true inside the
            // try.
            return false;
        }
    }
}
