/*
 * View model for the shopping list page: loads the logged-on member's wish-type lists for their
 * first card, stores them on the member object and exposes them both as a flat list and as
 * personal and shared groups. Adding, deleting or leaving a list calls the list service and then
 * reloads from the server, so the grouping is always rebuilt from fresh data. Both bound
 * properties raise change notifications when set. Most members index
 * AppData.UserLoggedOn.Cards[0], so they need a logged-on member with at least one card.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using Rg.Plugins.Popup.Services;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using ScanPayGo.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ScanPayGo.Pages.ShoppingList
{
    /// <summary>
    /// A list of lists with a section title; each instance built in GroupShoppingList becomes one
    /// header group in the grouped display.
    /// </summary>
    public class GroupedOneLists : List<OneList>
    {
        public string Title { get; set; }
    }

    class ShoppingListModel : BaseModel
    {
        List<GroupedOneLists> groupedShoppingLists;
        List<MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList> oneLists;

        ItemService itemService;
        OneListService oneListService;

        public ShoppingListModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());
        }

        public List<MelriVik.Omni.Domain.DataModel.Loyalty.Baskets.OneList> ShoppingLists 
        { 
            get { return oneLists; } 
            set {
                oneLists = value;
                NotifyPropertyChanged("ShoppingLists");
            }
        }

        public List<GroupedOneLists> GroupedShoppingLists
        {
            get { return groupedShoppingLists; }
            set
            {
                groupedShoppingLists = value;
                NotifyPropertyChanged("GroupedShoppingLists");
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and it returns before the lists arrive.
        /// With no logged-on user it does nothing. Failures inside the try, including a member
        /// without cards, go to HandleUiException.
        /// </summary>
        public async void LoadShoppingList()
        {
            if (AppData.UserLoggedOn != null)
            {
                try
                {
                    MemberContact member = AppData.UserLoggedOn;

                    var onelists = await oneListService.OneListGetByCardIdAsync(AppData.UserLoggedOn.Cards[0].Id, ListType.Wish, true);

                    // Keeping the results on the member lets GroupShoppingList and the
                    // duplicate-name check in AddShoppingList read them from AppData.
                    member.OneLists = onelists;

                    ShoppingLists = AppData.UserLoggedOn.OneLists;

                    // Must run after ShoppingLists is assigned, because the grouping iterates that
                    // property.
                    GroupShoppingList();
                }
                catch (Exception e)
                {
                    HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelLoadingMessage"));
                }            
            }
        }

        public void GroupShoppingList()
        {
            if (AppData.UserLoggedOn.OneLists == null)
                return;

            var grouped = new List<GroupedOneLists>();

            var personalLists = new GroupedOneLists { Title = AppResources.ResourceManager.GetString("ShoppingListPage_Personal") };
            var sharedLists = new GroupedOneLists { Title = AppResources.ResourceManager.GetString("ShoppingListPage_Shared") };

            var personallistTemp = new List<OneList>();
            var sharedlistTemp = new List<OneList>();

            //separate lists to personal or shared
            foreach (var list in ShoppingLists)
            {
                // A list linked to more than one card counts as shared. For example, a list with
                // links for two cards goes to the shared group, and one with a single link or none
                // goes to personal.
                if (list.CardLinks.Count() > 1)
                    sharedlistTemp.Add(list);
                else
                    personallistTemp.Add(list);

            }

            //sorting
            personalLists.AddRange(personallistTemp.OrderBy(x => x.Description));
            sharedLists.AddRange(sharedlistTemp.OrderBy(x => x.Description));

            // An empty group is left out, so no empty section header appears. If both are empty,
            // the bound list becomes empty.
            if (personalLists.Count != 0)
                grouped.Add(personalLists);

            //only show shared if there are any
            if (sharedLists.Count != 0)
                grouped.Add(sharedLists);

            GroupedShoppingLists = grouped;
        }

        public async void AddShoppingList(string name)
        {
            if (AppData.UserLoggedOn != null)
            {
                //check if the list name is already in use
                if (AppData.UserLoggedOn.OneLists.Exists(x => x.Description.ToLower() == name.ToLower()))
                {
                    await PopupNavigation.Instance.PushAsync(new PopUpView(AppResources.ResourceManager.GetString("ShoppingListModel_AlreadyExist"), AppResources.ResourceManager.GetString("App_Ok")), true); 
                    return;
                }

                OneList newOneList = AppData.UserLoggedOn.CreateOneListWithDescription(name);

                try
                {
                    await oneListService.OneListSaveAsync(newOneList, true);            //Save changes to server
                }
                catch (Exception e)
                {
                    HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelAddingMessage"));
                }

                // Runs whether or not the save succeeded, so the page always shows the server's
                // current lists.
                LoadShoppingList();
            }
        }

        public async void DeleteShoppingList(OneList list)
        {
            bool result = false;
            try
            {
                // An owner deletes the list itself; any other member only leaves it by setting
                // their card link to Leave.
                if (AmITheOwnerOfTheList(list))
                {
                    result = await oneListService.OneListDeleteByIdAsync(list.Id);
                }
                else
                {
                    result = await oneListService.OneListLinkingAsync(list.Id, AppData.UserLoggedOn.Cards[0].Id, AppData.UserLoggedOn.Email, LinkStatus.Leave);
                }

                // The local copy changes only when the service reports success. The reload is not
                // awaited because LoadShoppingList is async void.
                if (result)
                {
                    AppData.UserLoggedOn.OneLists.Remove(list);
                    LoadShoppingList();
                }
            }
            catch (Exception e)
            {
                HandleUiException(e, AppResources.ResourceManager.GetString("Error_Title"), AppResources.ResourceManager.GetString("Error_ShoppingListModelDeletingMessage"));
            }
        }

        /// <summary>
        /// Returns true only if a link for the first card has Owner set. A list with no links
        /// returns false, so deleting it takes the leave path.
        /// </summary>
        public bool AmITheOwnerOfTheList(OneList list)
        {
            foreach (var link in list.CardLinks)
                if (link.CardId == AppData.UserLoggedOn.Cards[0].Id && link.Owner)
                    return true;

            return false;
        }

        //accept a pending invitation to this list
        public async Task CheckInviteStatus (OneList onelist)
        {
            var cardlink = onelist.CardLinks.FirstOrDefault(x => x.CardId == AppData.UserLoggedOn.Cards[0].Id);  //grab the link of my card

            // No call is made when the card has no link or its link is already in any state other
            // than Invited.
            if (cardlink != null && cardlink.Status == LinkStatus.Invited)
            {
                // Failures are swallowed here, so the awaiting caller continues as if nothing
                // happened and the invitation stays pending.
                try
                {
                    await oneListService.OneListLinkingAsync(onelist.Id, cardlink.CardId, AppData.UserLoggedOn.Email, LinkStatus.Accepted);     //changes the status to "Accepted"              
                }
                catch (Exception)
                {                    
                }
            }
        }
    }
}
