using ScanPayGo.Core.Models;
using ScanPayGo.Core.ViewModels;
using ScanPayGo.Pages.ItemLookup;
using ScanPayGo.Routing;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ItemDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        public ItemDetailPage()
        {
            // Builds the XAML tree and creates its ItemDetailModel binding context; named views
            // like ItemView stay null until this runs.
            InitializeComponent();
        }
    }
}
