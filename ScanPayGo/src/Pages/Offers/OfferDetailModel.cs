/*
 * Keeps the published offer shown on the detail page, looked up by id in the offer list held in
 * AppData, and raises a change notification when it is set.
 */
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using ScanPayGo.Pages.Base;
using ScanPayGo.Utils;

namespace ScanPayGo.Pages.Offers
{
    internal class OfferDetailModel : BaseModel
    {
        private PublishedOffer selectedOffer;
        public OfferDetailModel() { }

        public PublishedOffer Offer
        {
            get
            {
                return selectedOffer;
            }
            set
            {
                selectedOffer = value;
                NotifyPropertyChanged();
            }
        }

        public PublishedOffer LoadOffer(string offerId)
        {
            selectedOffer = AppData.PublishedOffers.Find(x => x.Id == offerId);
            Offer = selectedOffer;

            return selectedOffer;
        }
    }
}
