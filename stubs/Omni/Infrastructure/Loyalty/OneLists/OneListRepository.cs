// Stand-in for the maker's client framework: the service calls for baskets and shopping lists.
using System.Collections.Generic;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists
{
    public class OneListRepository : BaseRepository
    {
        /// <summary>
        /// The lists of the given type that the card owns or is linked to.
        /// </summary>
        public List<OneList> OneListGetByCardId(string cardId, ListType listType, bool includeLines)
        {
            return PostData<List<OneList>>(new { cardId, listType, includeLines }, "OneListGetByCardId");
        }

        /// <summary>
        /// Fails with ObjectNotFound for an unknown id.
        /// </summary>
        public OneList OneListGetById(string id, bool includeLines)
        {
            return PostData<OneList>(new { id, includeLines }, "OneListGetById");
        }

        /// <summary>
        /// Stores the whole list under its id (creating it when new) and returns it as stored;
        /// with calculate, the lines come back priced and discounted.
        /// </summary>
        public OneList OneListSave(OneList oneList, bool calculate)
        {
            return PostData<OneList>(new { oneList, calculate }, "OneListSave");
        }

        public bool OneListDeleteById(string id)
        {
            return PostData<bool>(new { id }, "OneListDeleteById");
        }

        /// <summary>
        /// Prices the basket: an order with its lines, discounts and total, not yet created.
        /// </summary>
        public Order OneListCalculate(OneList oneList)
        {
            return PostData<Order>(new { oneList }, "OneListCalculate");
        }

        /// <summary>
        /// Changes one line of a stored list in place: with remove, the line with the item's id
        /// goes; otherwise the line with that id is replaced, or added when the list has none.
        /// </summary>
        public OneList OneListItemModify(string oneListId, OneListItem item, bool remove, bool calculate)
        {
            return PostData<OneList>(new { oneListId, item, remove, calculate }, "OneListItemModify");
        }

        /// <summary>
        /// Invites (PENDING) a card or e-mail to a list, accepts an invitation (Accepted), removes
        /// a card (DELETE) or leaves the list (Leave).
        /// </summary>
        public bool OneListLinking(string oneListId, string cardId, string email, LinkStatus status)
        {
            return PostData<bool>(new { oneListId, cardId, email, status }, "OneListLinking");
        }
    }
}
