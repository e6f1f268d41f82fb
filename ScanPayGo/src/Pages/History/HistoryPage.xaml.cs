/*
 * Shows the sales history: construction sets the localized title, builds the page from its markup
 * and asks the HistoryModel binding context to load history. Selecting an entry clears the
 * selection and pushes a sales entry page for that entry's Id.
 */
using ScanPayGo.Converters;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ScanPayGo.Pages.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : ContentPage
    {
        public HistoryPage()
        {
            Title = AppResources.HistoryPage_History;
            InitializeComponent();
            ((HistoryModel)BindingContext).LoadHistory();
        }

        async void SelectableItemsView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early when nothing is selected, including the case where the selection is
            // the null set below.
            if (((HistoryModel)BindingContext).SelectedSalesEntry == null)
            {
                return;
            }

            // The entry is kept before the selection is cleared, so the same entry can be chosen
            // again later.
            var navigateEntry = ((HistoryModel)BindingContext).SelectedSalesEntry;
            ((HistoryModel)BindingContext).SelectedSalesEntry = null;
            await Navigation.PushAsync(PageGenerator.GetPage(PageType.SalesEntryPage, new object[] { navigateEntry.Id }));
        }
    }
}
