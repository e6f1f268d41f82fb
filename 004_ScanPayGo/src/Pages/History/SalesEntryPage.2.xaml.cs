using System;
using Infrastructure.Data.Omniservice.ScanPayGo;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.ShoppingLists.Requests;
using MelriVik.Omni.Domain.DataModel.ScanPayGo.ShoppingLists.Responses;
using MelriVik.Omni.Domain.Services.ScanPayGo.Errors;
using MelriVik.Omni.Domain.Services.ScanPayGo.ShoppingLists;
using ScanPayGo.Navigation;
using ScanPayGo.Pages.ShoppingLists;
using ScanPayGo.Services.Interface;
using ScanPayGo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesEntryPage : ContentPage
    {
        public SalesEntryPage()
        {
            InitializeComponent();
        }

        bool navigationStarted = false;

        void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
            SelectAll();
        }

        void ItemTapped(object sender, ItemTappedEventArgs arg)
        {
        }

        public void OpenShoppingListClicked(object sender, System.EventArgs e)
        {
            // Ignores repeated taps on the button so only one navigation to the shopping lists
            // starts at a time.
            if (!navigationStarted)
            {
                navigationStarted = true;
                OpenShoppingListsPage();
            }
        }

        void OpenShoppingListsPage()
        {
            var handleShoppingListsPage = Shiny.ShinyHost.Resolve<IHandleShoppingListsPage>();
            handleShoppingListsPage.GoToViewPage(new ShoppingListItem(), false);
            // The flag is cleared as soon as GoToViewPage returns, so the guard only blocks taps
            // that arrive while that call is still running.
            navigationStarted = false;
        }

        void CreateShoppingList(object sender, System.EventArgs e)
        {
            // Every list created from the panel gets the same fixed name, so creating several
            // gives lists with duplicate names.
            var request = new CreatePublicRequest("New List");
            var service = new ShoppingListService(Shiny.ShinyHost.Resolve<IShoppingListApplicationService>());
            var shoppingList = service.CreatePublicShoppingList(request);
        }

    }
}
