// Stand-in for the maker's client framework: a card a list is shared with.
using System;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneListLink
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string CardId { get; set; }

        /// <summary>
        /// The name of the card's member, for showing who shares the list.
        /// </summary>
        public string Name { get; set; }

        public bool Owner { get; set; }
        public LinkStatus Status { get; set; }
    }
}
