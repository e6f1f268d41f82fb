// Stand-in for the commerce web service: baskets and shopping lists, their sharing, and pricing their lines.
using System.Collections.Generic;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;

namespace CommerceService
{
    public partial class Commerce
    {
        private readonly Dictionary<string, OneList> lists = new Dictionary<string, OneList>();

        private OneList List(string id) => id != null && lists.TryGetValue(id, out var list) ? list : throw Fail(StatusCode.ObjectNotFound, "No list has the id " + id);

        private static OneList Shown(OneList list, bool includeLines)
        {
            if (includeLines)
            {
                return list;
            }

            var copy = Copy(list);
            copy.Items = new List<OneListItem>();
            return copy;
        }

        /// <summary>
        /// The lists of the type that the card owns or is linked to (invitations included).
        /// </summary>
        private List<OneList> ListsOf(string cardId, ListType type, bool includeLines)
        {
            if (string.IsNullOrEmpty(cardId))
            {
                return new List<OneList>();
            }

            Card(cardId);
            return lists.Values
                .Where(x => x.ListType == type && (x.CardId == cardId || x.CardLinks.Any(k => k.CardId == cardId)))
                .OrderBy(x => x.Description)
                .Select(x => Shown(x, includeLines))
                .ToList();
        }

        /// <summary>
        /// Stores the whole list (a new id makes a new list). Who shares a list changes only by
        /// linking; a new shopping list gets its owner's link.
        /// </summary>
        private OneList OneListSave(OneList list, bool calculate)
        {
            FailIf(list == null, StatusCode.Error, "No list was sent");

            list.Id = string.IsNullOrEmpty(list.Id) ? NewId() : list.Id;
            list.Description ??= string.Empty;
            if (lists.TryGetValue(list.Id, out var stored))
            {
                list.CardId = string.IsNullOrEmpty(stored.CardId) ? list.CardId : stored.CardId;
                list.CardLinks = stored.CardLinks;
            }

            var owner = string.IsNullOrEmpty(list.CardId) ? null : Card(list.CardId);
            list.CardLinks ??= new List<OneListLink>();
            if (owner != null && list.ListType == ListType.Wish && !list.CardLinks.Any(x => x.Owner))
            {
                list.CardLinks.Add(new OneListLink { CardId = list.CardId, Name = owner.Contact.Name, Owner = true, Status = LinkStatus.Accepted });
            }

            Fill(list, calculate);
            lists[list.Id] = list;
            return list;
        }

        /// <summary>
        /// Replaces the line with the item's line id, adds it when the list has none, or removes it.
        /// </summary>
        private OneList ItemModify(string oneListId, OneListItem item, bool remove, bool calculate)
        {
            var list = List(oneListId);
            FailIf(item == null, StatusCode.Error, "No line was sent");

            int index = list.Items.FindIndex(x => x.Id == item.Id);
            if (index >= 0)
            {
                list.Items.RemoveAt(index);
            }
            if (!remove)
            {
                list.Items.Insert(index >= 0 ? index : list.Items.Count, item);
            }

            Fill(list, calculate);
            return list;
        }

        /// <summary>
        /// Invites a member (by card id, else by e-mail) to a list, accepts an invitation, or
        /// takes a member off the list (DELETE by the owner, Leave by the member).
        /// </summary>
        private bool Linking(string oneListId, string cardId, string email, LinkStatus status)
        {
            var list = List(oneListId);
            var member = !string.IsNullOrEmpty(cardId) ? Card(cardId)
                : members.FirstOrDefault(x => Same(x.Contact.Email, email)) ?? throw Fail(StatusCode.AccountNotFound, "No member has the e-mail address " + email);
            string card = string.IsNullOrEmpty(cardId) ? member.CardId : cardId;
            var link = list.CardLinks.FirstOrDefault(x => x.CardId == card);
            if (status == LinkStatus.Invited)
            {
                if (link == null)
                {
                    list.CardLinks.Add(new OneListLink { CardId = card, Name = member.Contact.Name, Owner = false, Status = LinkStatus.Invited });
                }
                return true;
            }
            FailIf(link == null, StatusCode.ObjectNotFound, "The card " + card + " is not linked to this list");
            if (status == LinkStatus.Accepted)
            {
                link.Status = LinkStatus.Accepted;
                return true;
            }
            FailIf(link.Owner, StatusCode.Error, "The owner cannot leave the list; delete it instead");

            list.CardLinks.Remove(link);
            return true;
        }

        /// <summary>
        /// Gives every catalogue line its description, place and product group; with calculate,
        /// also its unit price and discount. The total is the sum of the lines.
        /// </summary>
        private void Fill(OneList list, bool calculate)
        {
            bool member = FindCard(list.CardId) != null;
            foreach (var line in list.Items)
            {
                line.Id = string.IsNullOrEmpty(line.Id) ? NewId() : line.Id;
                if (line.IsManualItem || line.ItemId == null || !items.ContainsKey(line.ItemId))
                {
                    continue;
                }

                line.ItemDescription = string.IsNullOrEmpty(line.ItemDescription) ? items[line.ItemId].Description : line.ItemDescription;
                line.Location = itemData[line.ItemId].Location;
                line.ProductGroup = groupOfItem.TryGetValue(line.ItemId, out var group) ? group.Description : null;
                if (calculate)
                {
                    var priced = PriceLine(line.ItemId, line.VariantId, line.UnitOfMeasureId, line.Quantity, member);
                    line.Price = priced.Price;
                    line.DiscountAmount = priced.Discount;
                    line.OnelistItemDiscounts = priced.Offer == null ? new List<OneListItemDiscount>()
                        : new List<OneListItemDiscount> { new OneListItemDiscount { OfferId = priced.Offer.Id, Description = priced.Offer.Description, DiscountAmount = priced.Discount } };
                }
            }

            list.TotalAmount = list.Items.Sum(x => x.Amount);
        }

        /// <summary>
        /// The unit price for the variant and unit, and the discount of the best offer that fits
        /// (members' offers only for members) on the whole line.
        /// </summary>
        private (LoyItem Item, decimal Price, decimal Discount, OfferData Offer) PriceLine(string itemId, string variantId, string uomId, decimal quantity, bool member)
        {
            var item = Item(itemId);
            decimal price = item.AmtFromVariantsAndUOM(variantId, uomId);
            var offer = data.Offers.Where(x => x.Items.Contains(itemId) && (member || x.Type == OfferType.General)).OrderByDescending(x => x.DiscountPercent).FirstOrDefault();
            decimal discount = offer == null ? 0 : Round(price * quantity * offer.DiscountPercent / 100);
            return (item, price, discount, offer);
        }
    }
}
