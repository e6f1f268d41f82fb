// Stand-in for the maker's client framework: a loyalty member (contact) with cards, account, lists and purchases.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Newtonsoft.Json;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Members
{
    public enum SendEmail
    {
        No = 0,
        Yes = 1
    }

    public class MemberContact
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Who vouched for a social log-on ("Google", "Facebook", "Apple", "Audkenni") and the
        /// user's id there.
        /// </summary>
        public string Authenticator { get; set; }
        public string AuthenticationId { get; set; }

        public SendEmail SendReceiptByEMail { get; set; }
        public Account Account { get; set; } = new Account();
        public List<Card> Cards { get; set; } = new List<Card>();

        /// <summary>
        /// A new contact holds one empty address to fill in; the service's list replaces it.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<Address> Addresses { get; set; } = new List<Address> { new Address() };

        public List<OneList> OneLists { get; set; } = new List<OneList>();
        public List<SalesEntry> SalesEntries { get; set; } = new List<SalesEntry>();

        /// <summary>
        /// The purchases, newest first.
        /// </summary>
        [JsonIgnore]
        public List<SalesEntry> TransactionOrderedByDate
        {
            get
            {
                return (SalesEntries ?? new List<SalesEntry>()).OrderByDescending(x => x.DocumentRegTime).ToList();
            }
        }

        /// <summary>
        /// A new, empty wish (shopping) list of the member's first card; nothing is saved.
        /// </summary>
        public OneList CreateOneListWithDescription(string description)
        {
            var cardId = Cards?.FirstOrDefault()?.Id;
            var list = new OneList
            {
                Description = description,
                CardId = cardId,
                ListType = ListType.Wish
            };

            if (!string.IsNullOrEmpty(cardId))
            {
                list.CardLinks.Add(new OneListLink
                {
                    CardId = cardId,
                    Name = Name,
                    Owner = true,
                    Status = LinkStatus.Accepted
                });
            }

            return list;
        }

        /// <summary>
        /// The point balance as a whole number with thousands grouped, e.g. "1,250".
        /// </summary>
        public string FormatPoints()
        {
            long points = Account?.PointBalance ?? 0;
            return points.ToString("N0", CultureInfo.CurrentCulture);
        }
    }
}
