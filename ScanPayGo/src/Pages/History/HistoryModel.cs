/*
 * Backs the purchase-history screen: LoadHistory fetches sales entries for the logged-on user's
 * first card through the transaction service, stores them on AppData.UserLoggedOn, then narrows
 * that stored list to completed entries through the History setter. History has no field of its
 * own and reads and writes the logged-on user's entries, so other code using AppData sees the same
 * list. IsLoading is raised around the fetch and cleared in finally.
 */
using FFImageLoading.Forms;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.Services.Loyalty.Transactions;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Orders;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ScanPayGo.Pages.History
{
    internal class HistoryModel : BaseModel
    {
        private TransactionService service;
        public ImageSource HistoryImageSource { get; } = new EmbeddedResourceImageSource(new Uri("resource://ScanPayGo.Resources.shopping-list.svg"));

        public HistoryModel()
        {
            service = new TransactionService(new TransactionRepository());
        }

        /// <summary>
        /// Reads the date-ordered view of the user's entries but writes the raw SalesEntries list,
        /// so the order read back comes from TransactionOrderedByDate.
        /// </summary>
        public List<SalesEntry> History
        {
            get
            {
                return AppData.UserLoggedOn.TransactionOrderedByDate;
            }
            set
            {
                AppData.UserLoggedOn.SalesEntries = value;
                NotifyPropertyChanged("History");
            }
        }

        private SalesEntry selectedSalesEntry;
        public SalesEntry SelectedSalesEntry
        {
            get { return selectedSalesEntry; }
            set { selectedSalesEntry = value; NotifyPropertyChanged("SelectedSalesEntry"); }
        }

        private bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; NotifyPropertyChanged("IsLoading"); }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and follow IsLoading instead; an
        /// exception from the awaited call is caught below rather than escaping.
        /// </summary>
        public async void LoadHistory()
        {
            IsLoading = true;

            try
            {
                var result = await service.GetSalesEntriesAsync(AppData.UserLoggedOn.Cards.FirstOrDefault().Id, 100);
                AppData.UserLoggedOn.SalesEntries = result;
                // Assigning through History overwrites SalesEntries again with only Complete
                // entries and raises the change notification, so entries with any other status are
                // dropped from AppData.
                History = AppData.UserLoggedOn.TransactionOrderedByDate.FindAll(x => x.Status == SalesEntryStatus.Complete);
            }
            catch (Exception x)
            {
                HandleUiException(x, AppResources.Error_Title, AppResources.Error_HistoryMessage, "");
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
