/*
 * Shows who a shopping list is shared with and lets the user add or remove people. Every action is
 * passed to the page's BindingContext, cast to ShoppingListAddPersonModel: the constructor loads
 * the list's contacts and delete permission, a text prompt supplies an id to add, and a swipe item
 * supplies the card id to remove.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using ScanPayGo.Strings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Pages.ShoppingList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddingPersonToShoppingListPage : ContentPage
    {
        public AddingPersonToShoppingListPage(OneList list)
        {
            // This has to run before the casts below, because they need a non-null
            // ShoppingListAddPersonModel in BindingContext.
            InitializeComponent();
            Title = AppResources.AddPersonToShoppingList_Title;
            ((ShoppingListAddPersonModel)BindingContext).LoadListOfContacts(list);
            ((ShoppingListAddPersonModel)BindingContext).AbleToDeletePersonsFromList(list);
        }


        private async void AddPersonToList(object sender, EventArgs e)
        {
            string id = await DisplayPromptAsync(AppResources.AddPersonToShoppingList_Shared, AppResources.AddPersonToShoppingList_SharedList, AppResources.App_Ok, AppResources.App_Cancel);
            // A cancelled prompt or blank entry adds nobody.
            if (!String.IsNullOrEmpty(id))
            {
                ((ShoppingListAddPersonModel)BindingContext).AddPersonToList(id);
            }
        }

        private void DeleteFromList(object sender, EventArgs e)
        {
            // The sender must be a SwipeItemView whose CommandParameter is set.
            string cardId = (sender as Xamarin.Forms.SwipeItemView).CommandParameter.ToString();
            ((ShoppingListAddPersonModel)BindingContext).DeletePersonFromList(cardId);
        }
    }
}
