/*
 * Backs a page that shows who is linked to a shopping list and lets the user invite or remove
 * people. LoadListOfContacts fills OneList and LinkedPersons from a list object. AddPersonToList
 * and DeletePersonFromList send a link request through OneListService, then ReloadListOfContacts
 * fetches the list again by OneList.Id and feeds it back into LoadListOfContacts, so both actions
 * need OneList to be set first. AbleToDeletePersonsFromList sets OwnerOfList, and every property
 * setter raises a change notification so bound views refresh.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.Services.Loyalty.Items;
using MelriVik.Omni.Domain.Services.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;
using ScanPayGo.Pages.Base;
using ScanPayGo.Strings;
using ScanPayGo.Utils;
using System;
using System.Collections.Generic;

namespace ScanPayGo.Pages.ShoppingList
{
    internal class ShoppingListAddPersonModel : BaseModel
    {
        ItemService itemService;
        OneListService oneListService;

        public List<OneListLink> linkedPersons; 
        public OneList oneList;
        public bool ownerOfList;

        public ShoppingListAddPersonModel()
        {
            itemService = new ItemService(new LoyItemRepository());
            oneListService = new OneListService(new OneListRepository());
        }

        public List<OneListLink> LinkedPersons
        {
            get { return linkedPersons; }
            set
            {
                linkedPersons = value;
                NotifyPropertyChanged("LinkedPersons");
            }
        }

        public OneList OneList
        {
            get { return oneList; }
            set
            {
                oneList = value;
                NotifyPropertyChanged("OneList");
            }
        }

        public bool OwnerOfList
        {
            get { return ownerOfList; }
            set
            {
                ownerOfList = value;
                NotifyPropertyChanged("OwnerOfList");
            }
        }

        /// <summary>
        /// LinkedPersons is taken from the list's CardLinks before OneList itself is replaced, and
        /// each setter notifies on its own.
        /// </summary>
        public void LoadListOfContacts(OneList list)
        {
            LinkedPersons = list.CardLinks;
            OneList = list;
        }

        /// <summary>
        /// Text that IsValidEmail accepts is sent as the third argument; any other text goes in the
        /// second argument, the position DeletePersonFromList uses for a card id. Both cases use
        /// PENDING status. The list id comes from the logged-on user's own list with a matching Id.
        /// The reload sits after the try/catch, so it runs even when linking fails.
        /// </summary>
        public async void AddPersonToList(string name)
        {
            try
            { 
                if (IsValidEmail(name))
                {
                    await oneListService.OneListLinkingAsync(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id, 
                        "", name, LinkStatus.PENDING);
                }
                else
                {
                    await oneListService.OneListLinkingAsync(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id, 
                        name, "", LinkStatus.PENDING);
                }               
            }
            catch (Exception ex)
            {
                HandleUiException(ex,
                    AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_ShoppinglistAddPersonMessage"));
            }

            ReloadListOfContacts();
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The user counts as owner when the list's CardId equals the Id of the first entry in the
        /// user's Cards.
        /// </summary>
        public void AbleToDeletePersonsFromList(OneList list)
        {
            if (AppData.UserLoggedOn.Cards[0].Id == list.CardId)
                OwnerOfList = true;
            else
                OwnerOfList = false;
        }

        /// <summary>
        /// Sends a DELETE link request for the card id with an empty email, then reloads whether or
        /// not the request succeeded.
        /// </summary>
        public async void DeletePersonFromList(string cardId)
        {
            try
            {
                await oneListService.OneListLinkingAsync(AppData.UserLoggedOn.OneLists.Find(x => x.Id == OneList.Id).Id,
                    cardId, "", LinkStatus.DELETE);
            }

            catch (Exception ex)
            {
                HandleUiException(ex,
                AppResources.ResourceManager.GetString("Error_Title"),
                AppResources.ResourceManager.GetString("BaseModel_GenericError"));
            }

            ReloadListOfContacts();
        }

        /// <summary>
        /// Failures here are reported with the list-loading message, and LinkedPersons and OneList
        /// keep their previous values.
        /// </summary>
        public async void ReloadListOfContacts()
        {
            try
            {
                LoadListOfContacts(await oneListService.OneListGetByIdAsync(OneList.Id, false));
            }
            catch (Exception ex)
            {
                HandleUiException(ex,
                    AppResources.ResourceManager.GetString("Error_Title"),
                    AppResources.ResourceManager.GetString("Error_ShoppingListModelLoadingMessage"));
            }
        }
    }
}
