/*
 * Builds the offer detail page by setting its title, loading its XAML view, and then having its
 * OfferDetailModel binding context load the offer for the given id.
 */
using ScanPayGo.Strings;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.Offers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfferDetailPage : ContentPage
    {
        public OfferDetailPage(string offerId)
        {
            Title = AppResources.MorePage_Offers;

            InitializeComponent();
            ((OfferDetailModel)BindingContext).LoadOffer(offerId);
        }
    }
}
