/*
 * Fetches published offers through the shared service, stores them in AppData.PublishedOffers and
 * splits them into personal and general groups for a grouped list. When no user is logged on, an
 * empty card id is used; otherwise the first card of the logged-on user is used. Offers reads and
 * writes the AppData list directly, which is the same list OfferDetailModel searches by id.
 * GroupOffers works on that list, so it only produces groups after a load has filled it, and it
 * rebuilds the groups from scratch each time. Tapping an offer runs OfferPressed, which opens the
 * detail page for that offer's id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.Base.Replication;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Offers;
using MelriVik.Omni.Domain.Services.Base.Loyalty;
using MelriVik.Omni.Domain.Services.Loyalty;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Members;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Offers;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Shared;
using RestSharp;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.Forms;


using ScanPayGo.Routing;

namespace ScanPayGo.Pages.Offers
{
    class OfferModel : BaseModel
    {
        SharedService sharedService;

        public ObservableCollection<GroupedOffers> groupedOffers;
        public OfferModel()
        {
            // A single service instance is created per model and used by every call to
            // LoadOffersAsync.
            sharedService = new MelriVik.Omni.Domain.Services.Base.Loyalty.SharedService(new MelriVik.Omni.Infrastructure.Data.Omniservice.Shared.SharedRepository());

            // The command parameter is the tapped offer's id, which is passed straight on to
            // DisplayOffer.
            OfferPressed = new Command(DisplayOffer);
        }

        /// <summary>
        /// Converts the parameter to a string, passes it as the only argument for the page that
        /// PageGenerator builds, and pushes that page onto the current main page's navigation
        /// stack.
        /// </summary>
        private async void DisplayOffer(object OfferId)
        {
            await Application.Current.MainPage.Navigation.PushAsync(PageGenerator.GetPage(PageType.OfferDetailPage, new object[] { OfferId.ToString() }));
        }

        #region Model
        /// <summary>
        /// Has no storage of its own: both accessors go to AppData.PublishedOffers, so a set
        /// replaces the app-wide list and raises a notification.
        /// </summary>
        public List<PublishedOffer> Offers
        {
            get
            {
                return AppData.PublishedOffers;
            }
            set
            {
                AppData.PublishedOffers = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<GroupedOffers> GroupedOffers
        {
            get { return groupedOffers; }
            set
            {
                groupedOffers = value;
                NotifyPropertyChanged();
            }
        }

        private ICommand offerPressed;
        public ICommand OfferPressed
        {
            get
            {
                return offerPressed;
            }
            set
            {
                offerPressed = value;
                NotifyPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Creates the GroupedOffers object using the Offers
        /// </summary>
        public void GroupOffers()
        {
            // When nothing has been loaded yet, any previous GroupedOffers is left as it is.
            if(AppData.PublishedOffers == null)
            {
                return;
            }
            // A new collection is assigned through the property rather than clearing the old one,
            // so bindings receive a single change notification for the whole rebuild.
            this.GroupedOffers = new ObservableCollection<GroupedOffers>();

            GroupedOffers generalGroup = new GroupedOffers { Title = AppResources.OfferPagePage_General };
            GroupedOffers personalGroup = new GroupedOffers { Title = AppResources.OfferPagePage_Personal };

            // Any type other than General goes to the personal group. For example, one General
            // offer and two offers of any other type give a general group of 1 and a personal
            // group of 2.
            foreach (var item in AppData.PublishedOffers)
            {
                if (item.Type == OfferType.General)
                {
                    generalGroup.Add(item);
                }
                else
                {
                    personalGroup.Add(item);
                }
            }
            // Empty groups are left out, and the personal group is added first so that it comes
            // before the general one. If there are only general offers, the result holds one
            // group.
            if (personalGroup.Count != 0)
            {
                this.GroupedOffers.Add(personalGroup);
            }
            if (generalGroup.Count != 0)
            {
                this.GroupedOffers.Add(generalGroup);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Failures are caught here and shown
        /// through HandleUiException with the offer-loading error text.
        /// </summary>
        public async void LoadOffersAsync()
        {
            try
            {
                if (AppData.UserLoggedOn == null)
                {
                    AppData.PublishedOffers = await sharedService.GetPublishedOffersByCardIdAsync("");
                    // This writes the same list back to AppData through the Offers setter, which
                    // raises the property notification before the groups are rebuilt.
                    this.Offers = AppData.PublishedOffers;
                    GroupOffers();
                }
                else
                {
                    // Only the first card of the logged-on user is used to fetch that user's
                    // offers.
                    AppData.PublishedOffers = await sharedService.GetPublishedOffersByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id);
                    this.Offers = AppData.PublishedOffers;
                    GroupOffers();
                }
            }
            catch (Exception ex)
            {
                HandleUiException(ex, AppResources.Error_Title, AppResources.Error_LoadingOffersMessage);
            }
        }

    }
    /// <summary>
    /// Each group is a collection of offers with a Title, so one group supplies both a section
    /// heading and its items in a grouped list.
    /// </summary>
    public class GroupedOffers : ObservableCollection<PublishedOffer>
    {
        public string Title { get; set; }
    }
}
