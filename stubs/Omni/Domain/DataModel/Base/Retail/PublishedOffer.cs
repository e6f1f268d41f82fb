// Stand-in for the maker's client framework: an offer published to all or to one member.
using System.Collections.Generic;

namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    public enum OfferType
    {
        General = 0,
        Personal = 1
    }

    public class PublishedOffer
    {
        public string Id { get; set; }
        public OfferType Type { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public string ValidationText { get; set; }
        public List<ImageView> Images { get; set; } = new List<ImageView>();
    }
}
