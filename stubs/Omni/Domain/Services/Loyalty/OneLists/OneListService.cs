// Stand-in for the maker's client framework: baskets and shopping lists on the service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using MelriVik.Omni.Domain.DataModel.Loyalty.Members;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.OneLists;

namespace MelriVik.Omni.Domain.Services.Loyalty.OneLists
{
    /// <summary>
    /// The item changes read the list as the service holds it and change one line there, so
    /// people sharing a list do not overwrite each other's lines. The member's copy of the list
    /// is replaced by the changed list.
    /// </summary>
    public class OneListService
    {
        private readonly OneListRepository repository;

        public OneListService(OneListRepository repository)
        {
            this.repository = repository;
        }

        public Task<List<OneList>> OneListGetByCardIdAsync(string cardId, ListType type, bool includeLines)
        {
            return Task.Run(() => repository.OneListGetByCardId(cardId, type, includeLines));
        }

        public Task<OneList> OneListGetByIdAsync(string id, bool includeLines)
        {
            return Task.Run(() => repository.OneListGetById(id, includeLines));
        }

        public Task<OneList> OneListSaveAsync(OneList list, bool calculate)
        {
            return Task.Run(() => repository.OneListSave(list, calculate));
        }

        public Task<bool> OneListDeleteByIdAsync(string id)
        {
            return Task.Run(() => repository.OneListDeleteById(id));
        }

        public Task<Order> OneListCalculateAsync(OneList basket)
        {
            return Task.Run(() => repository.OneListCalculate(basket));
        }

        public Task<OneList> OneListItemModifyAsync(string oneListId, OneListItem item, bool remove, bool calculate)
        {
            return Task.Run(() => repository.OneListItemModify(oneListId, item, remove, calculate));
        }

        public Task<bool> OneListLinkingAsync(string oneListId, string cardId, string email, LinkStatus status)
        {
            return Task.Run(() => repository.OneListLinking(oneListId, cardId, email, status));
        }

        /// <summary>
        /// Adds qty of the item (its selected variant and unit) to the list: to the line that
        /// already holds it, or as a new line. A manual item is free text that is not in the
        /// catalogue.
        /// </summary>
        public async Task<OneList> OneListAddItemAsync(MemberContact contact, ListType type, string cardId, LoyItem item, decimal qty, string oneListId, bool isManualItem = false)
        {
            var result = await Task.Run(() =>
            {
                var list = repository.OneListGetById(oneListId, true);
                var line = new OneListItem(item, qty, false, isManualItem);
                var existing = list.Items.FirstOrDefault(x => !x.Immutable
                    && x.HaveTheSameItemAndVariant(line)
                    && string.Equals(x.UnitOfMeasureId ?? string.Empty, line.UnitOfMeasureId ?? string.Empty, StringComparison.Ordinal));
                if (existing != null)
                {
                    existing.Quantity += qty;
                    line = existing;
                }

                return repository.OneListItemModify(list.Id, line, false, false);
            });

            ReplaceMemberList(contact, result);
            return result;
        }

        /// <summary>
        /// Takes the line (by its id) off the list.
        /// </summary>
        public async Task<OneList> OneListRemoveItemAsync(MemberContact contact, ListType type, string cardId, OneListItem item, string oneListId)
        {
            var result = await Task.Run(() => repository.OneListItemModify(oneListId, item, true, false));
            ReplaceMemberList(contact, result);
            return result;
        }

        /// <summary>
        /// Adds one to the line's quantity on the service, or takes one off; a line that reaches
        /// nothing is removed. The line is found by its id, else by item and variant.
        /// </summary>
        public async Task<OneList> OneListUpdateItemAsync(MemberContact contact, ListType type, string cardId, OneListItem item, string oneListId, bool increase)
        {
            var result = await Task.Run(() =>
            {
                var list = repository.OneListGetById(oneListId, true);
                var line = list.Items.FirstOrDefault(x => x.Id == item.Id)
                    ?? list.Items.FirstOrDefault(x => x.HaveTheSameItemAndVariant(item));

                if (line == null)
                {
                    if (!increase)
                    {
                        return list;
                    }

                    line = item.Clone();
                    line.Quantity = 1;
                    return repository.OneListItemModify(list.Id, line, false, false);
                }

                line.Quantity += increase ? 1 : -1;
                return repository.OneListItemModify(list.Id, line, line.Quantity <= 0, false);
            });

            ReplaceMemberList(contact, result);
            return result;
        }

        /// <summary>
        /// Runs on the caller's thread, after the service has answered.
        /// </summary>
        private static void ReplaceMemberList(MemberContact contact, OneList list)
        {
            if (contact?.OneLists == null || list == null)
                return;

            int index = contact.OneLists.FindIndex(x => x.Id == list.Id);
            if (index >= 0)
                contact.OneLists[index] = list;
            else
                contact.OneLists.Add(list);
        }
    }
}
