// Stand-in for the LSPay client library: the client of the LS Pay service, which declines unless a test approves.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LSPay.Domain;
using LSPay.Domain.ECOM;
using LSPay.Domain.ExternalAccessoryManagement;

namespace LSPay.Client
{
    public class LSPayClient
    {
        private readonly string baseUrl;

        private string pluginId;

        public LSPayClient(string ip, string port)
        {
            if (!string.IsNullOrWhiteSpace(ip) && !string.IsNullOrWhiteSpace(port))
            {
                baseUrl = "http://" + ip + ":" + port;
            }

            EAM = new ExternalAccessoryManagementClient(this);
            ECOM = new ECOMClient(this);
        }

        /// <summary>
        /// No payment provider is reached from here, so cards are declined and none is added.
        /// Only a test sets this, to have checkouts completed and added cards returned.
        /// </summary>
        public static bool Approve { get; set; }

        public ExternalAccessoryManagementClient EAM { get; }

        public ECOMClient ECOM { get; }

        /// <summary>
        /// Chooses the payment plugin the later calls go through. Fails, as an unreachable service
        /// does, when the service address is not set.
        /// </summary>
        public Task SelectAsync(string pluginId)
        {
            if (baseUrl == null)
            {
                return Task.FromException(new InvalidOperationException("The LS Pay service address is not set."));
            }

            if (string.IsNullOrWhiteSpace(pluginId))
            {
                return Task.FromException(new ArgumentException("No LS Pay plugin id was given.", nameof(pluginId)));
            }

            this.pluginId = pluginId;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The address of the selected plugin; throws when SelectAsync has not chosen one.
        /// </summary>
        internal string RequirePlugin()
        {
            if (pluginId == null)
            {
                throw new InvalidOperationException("No LS Pay plugin is selected: call SelectAsync first.");
            }

            return baseUrl + "/plugins/" + Uri.EscapeDataString(pluginId);
        }
    }

    public class ExternalAccessoryManagementClient
    {
        private readonly LSPayClient client;

        internal ExternalAccessoryManagementClient(LSPayClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The selected plugin's settings: the page the card entry page returns to when done.
        /// </summary>
        public Task<List<Setting>> GetAllSettingsAsync()
        {
            try
            {
                return Task.FromResult(new List<Setting>
                {
                    new Setting { Key = SettingType.RedirectUrl, Value = client.RequirePlugin() + "/done" }
                });
            }
            catch (Exception e)
            {
                return Task.FromException<List<Setting>>(e);
            }
        }
    }

    public class ECOMClient
    {
        private readonly LSPayClient client;

        internal ECOMClient(LSPayClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Raised with the address of the provider's card entry page.
        /// </summary>
        public event Action<string> UrlGenerated;

        /// <summary>
        /// Opens the card entry page for the customer, then answers with the customer and, when
        /// approved, the card the provider keeps for them; otherwise no card.
        /// </summary>
        public Task<PaymentMethodResponse> AddPaymentMethodAsync(PaymentMethodRequest request)
        {
            try
            {
                if (request?.Customer == null)
                {
                    throw new ArgumentException("A payment method request needs a customer.", nameof(request));
                }

                string customerId = string.IsNullOrEmpty(request.Customer.PSPCustomerID) ? Guid.NewGuid().ToString("N") : request.Customer.PSPCustomerID;
                UrlGenerated?.Invoke(client.RequirePlugin() + "/cards/new?customer=" + Uri.EscapeDataString(customerId));

                var response = new PaymentMethodResponse
                {
                    Customer = new Customer { Name = request.Customer.Name, PSPCustomerID = customerId }
                };

                if (LSPayClient.Approve)
                {
                    response.Card = new Card
                    {
                        CardToken = Guid.NewGuid().ToString("N"),
                        MaskedCardNumber = "411111******1111",
                        CardIssuer = "Visa",
                        CardExpiryDate = DateTime.Today.AddYears(3).ToString("MM/yy")
                    };
                }

                return Task.FromResult(response);
            }
            catch (Exception e)
            {
                return Task.FromException<PaymentMethodResponse>(e);
            }
        }

        /// <summary>
        /// Charges the card. A request without a card, a positive amount or a known currency
        /// fails; otherwise the charge is declined, or completed with a transaction id when
        /// approved.
        /// </summary>
        public Task<CheckoutResponse> CheckoutAsync(CheckoutRequest request)
        {
            try
            {
                if (request == null)
                {
                    throw new ArgumentNullException(nameof(request));
                }

                client.RequirePlugin();
                if (string.IsNullOrEmpty(request.CardToken))
                {
                    return Task.FromResult(new CheckoutResponse { Status = Status.Failed, Message = "No card was given." });
                }

                if (request.Amount <= 0)
                {
                    return Task.FromResult(new CheckoutResponse { Status = Status.Failed, Message = "The amount must be above zero." });
                }

                if (request.CurrencyCode == CurrencyCode.Unknown)
                {
                    return Task.FromResult(new CheckoutResponse { Status = Status.Failed, Message = "The currency is not known." });
                }

                if (!LSPayClient.Approve)
                {
                    return Task.FromResult(new CheckoutResponse { Status = Status.Declined, Message = "The card payment was declined." });
                }

                return Task.FromResult(new CheckoutResponse
                {
                    Status = Status.Completed,
                    Payment = new Payment { TransactionID = Guid.NewGuid().ToString("N") }
                });
            }
            catch (Exception e)
            {
                return Task.FromException<CheckoutResponse>(e);
            }
        }
    }
}
