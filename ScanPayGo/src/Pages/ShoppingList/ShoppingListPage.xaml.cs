/*
 * Code-behind for the shopping list page, which works on the ShoppingListModel set as its
 * BindingContext and on the logged-on user's OneLists. Each time the page appears it asks the
 * model to load the lists. Adding prompts for a name, and deleting passes the swiped OneList to
 * the model. Tapping or selecting a list awaits CheckInviteStatus on it and then pushes the item
 * page for that list. Sharing builds one text line per item and hands the text to the platform
 * share sheet.
 */
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using ScanPayGo.Utils;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ShoppingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingListPage : ContentPage
    {
        public ShoppingListPage()
        {
            // The title text is read from the app's resource strings by key.
            Title = Strings.AppResources.ResourceManager.GetString("LoadShoppingList_ShoppingList");
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so coming back from the item page reloads the lists.
            base.OnAppearing();
            (BindingContext as ShoppingListModel).LoadShoppingList();
        }

        private async void AddShoppingListClicked(object sender, EventArgs e)
        {
            // With no logged-on user the click does nothing and no prompt is shown.
            if (AppData.UserLoggedOn != null)
            {
                string result = await DisplayPromptAsync(Strings.AppResources.ResourceManager.GetString("LoadShoppingList_AddShoppingList"),
                "",
                Strings.AppResources.ResourceManager.GetString("App_Ok"),
                Strings.AppResources.ResourceManager.GetString("App_Cancel"),
                null,
                -1,
                null,
                "");
                // Cancel or a blank entry gives a null or empty result, so no list is added.
                if (!string.IsNullOrEmpty(result))
                {
                    (BindingContext as ShoppingListModel).AddShoppingList(result);
                }
            }
        }

        private async void ShoppingListTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped row index is used directly into OneLists, so the rows must be shown in
            // the same order as that collection.
            await (BindingContext as ShoppingListModel).CheckInviteStatus(AppData.UserLoggedOn.OneLists[e.ItemIndex]);
            await Application.Current.MainPage.Navigation.PushAsync(Routing.PageGenerator.GetPage(Routing.PageType.ShoppingListItemPage, new object[] { AppData.UserLoggedOn.OneLists[e.ItemIndex] }));
        }

        private void DeleteItem(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItemView;
            (BindingContext as ShoppingListModel).DeleteShoppingList(swipeItem.BindingContext as OneList);
        }

        private async void ShareList(object sender, EventArgs e)
        {
            string content = string.Empty;
            // The list comes from the BindingContext of the swiped item view.
            OneList oneList = (sender as SwipeItemView).BindingContext as OneList;
            foreach (var item in oneList.Items)
            {
                // For an item "Milk" with quantity 2 this adds "Milk - 2 ", then the localized
                // quantity word and a newline.
                content += item.ItemDescription + " - " + item.Quantity.ToString() + " " + Strings.AppResources.ResourceManager.GetString("LoadShoppingList_qty") + Environment.NewLine;
            }

            // A list with no items leaves content empty, so an alert is shown and nothing is
            // shared.
            if (string.IsNullOrEmpty(content))
            {
                await DisplayAlert(Strings.AppResources.ResourceManager.GetString("LoadShoppingList_ListEmptyHeader"), Strings.AppResources.ResourceManager.GetString("LoadShoppingList_ListEmptyMessage"), Strings.AppResources.ResourceManager.GetString("App_Ok"), Strings.AppResources.ResourceManager.GetString("App_Cancel"));
            }
            else
            {
                var shareText = new ShareTextRequest
                {
                    Text = content,
                    Title = oneList.Description
                };
                // The list's description becomes the title of the share request.
                await Share.RequestAsync(shareText);
            }
        }

        async void CollectionView_SelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            var selectionId = (e.CurrentSelection.FirstOrDefault() as OneList)?.Id;
            // Looks the list up again by Id rather than using the selected object, so navigation
            // works on the stored instance; a cleared selection does nothing.
            if (selectionId == null)
                return;
            // The invite check is awaited before navigation, so it finishes before the item page
            // opens.
            await (BindingContext as ShoppingListModel).CheckInviteStatus(AppData.UserLoggedOn.OneLists.Find(x => x.Id == selectionId));
            await Application.Current.MainPage.Navigation.PushAsync(Routing.PageGenerator.GetPage(Routing.PageType.ShoppingListItemPage, new object[] { AppData.UserLoggedOn.OneLists.Find(x => x.Id == selectionId) }));
        }
    }
}
