// Stand-in for the maker's client framework: an offer attached to a list.
using System;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneListPublishedOffer
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string OfferId { get; set; }
    }
}
