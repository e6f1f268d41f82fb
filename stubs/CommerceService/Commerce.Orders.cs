// Stand-in for the commerce web service: basket calculation, customer orders, payments, points and the till.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Domain.DataModel.Loyalty.Orders;

namespace CommerceService
{
    public partial class Commerce
    {
        /// <summary>
        /// The tender type of a loyalty points payment; any other is a card payment.
        /// </summary>
        private const string PointsTender = "3";

        private readonly List<OrderRecord> orders = new List<OrderRecord>();

        /// <summary>
        /// A customer order: the sale the app sees, whose card it is under (none for a guest),
        /// whether it is paid in full, whether the till has taken it, and its number among the
        /// orders of its store.
        /// </summary>
        public class OrderRecord
        {
            public SalesEntry Entry { get; set; }
            public string CardId { get; set; }
            public string ContactId { get; set; }
            public bool Paid { get; set; }
            public bool Delivered { get; set; }
            public int StoreSequence { get; set; }
        }

        private OrderRecord FindOrder(string id)
        {
            return orders.FirstOrDefault(x => !string.IsNullOrEmpty(id) && (x.Entry.Id == id || x.Entry.CustomerOrderNo == id))
                ?? throw Fail(StatusCode.ObjectNotFound, "No order has the number " + id);
        }

        private static SalesEntry Summary(SalesEntry entry)
        {
            var summary = Copy(entry);
            summary.Lines = new List<SalesEntryLine>();
            return summary;
        }

        private static string OrderStatus(OrderRecord order) => order.Delivered ? "DELIVERED" : order.Paid ? "PAID" : "PENDING";

        /// <summary>
        /// Prices a basket: an order line for every line with a quantity (a weighed line by its
        /// weight), with the discounts of the offers that fit, and the totals.
        /// </summary>
        private Order Calculate(OneList basket)
        {
            FailIf(basket == null, StatusCode.Error, "No basket was sent");

            var member = string.IsNullOrEmpty(basket.CardId) ? null : Card(basket.CardId);
            var order = new Order
            {
                StoreId = basket.StoreId,
                CardId = basket.CardId,
                ContactId = member?.Contact.Id,
                ContactName = member?.Contact.Name,
                OrderType = OrderType.CashAndCarry
            };
            foreach (var line in basket.Items.Where(x => x.Quantity > 0))
            {
                order.OrderLines.Add(OrderLineFor(order.OrderLines.Count + 1, line.ItemId, line.VariantId, line.UnitOfMeasureId, line.Quantity, member != null));
            }

            order.TotalAmount = order.OrderLines.Sum(x => x.Amount);
            order.TotalDiscount = order.OrderLines.Sum(x => x.DiscountAmount);
            return order;
        }

        private OrderLine OrderLineFor(int number, string itemId, string variantId, string uomId, decimal quantity, bool member)
        {
            var priced = PriceLine(itemId, variantId, uomId, quantity, member);
            return new OrderLine
            {
                LineNumber = number,
                ItemId = itemId,
                ItemDescription = priced.Item.Description,
                VariantId = variantId,
                UomId = string.IsNullOrEmpty(uomId) ? priced.Item.SalesUom?.Id : uomId,
                Quantity = quantity,
                Price = priced.Price,
                DiscountAmount = priced.Discount,
                Amount = Round(priced.Price * quantity) - priced.Discount
            };
        }

        /// <summary>
        /// Creates the order from its lines (priced again here) and payments: points payments
        /// take the points off the card, card payments add points. An order not paid in full
        /// waits for the till.
        /// </summary>
        private SalesEntry OrderCreate(Order order)
        {
            FailIf(order == null || order.OrderLines == null || order.OrderLines.Count == 0, StatusCode.Error, "The order has no lines");

            var store = Store(order.StoreId);
            var member = string.IsNullOrEmpty(order.CardId) ? null : Card(order.CardId);
            var lines = order.OrderLines.Select((x, i) => OrderLineFor(i + 1, x.ItemId, x.VariantId, x.UomId, x.Quantity, member != null)).ToList();
            decimal total = lines.Sum(x => x.Amount);
            decimal paid = 0;
            decimal paidByCard = 0;
            long points = 0;
            foreach (var payment in order.OrderPayments ?? new List<OrderPayment>())
            {
                decimal value = payment.Amount * (payment.CurrencyFactor == 0 ? 1 : payment.CurrencyFactor);
                paid += value;
                if (payment.TenderType == PointsTender)
                {
                    points += (long)Math.Ceiling(Math.Round(payment.Amount, 6));
                }
                else
                {
                    paidByCard += value;
                }
            }

            FailIf(points > 0 && member == null, StatusCode.AccountNotFound, "Points can only be paid with a member's card");
            FailIf(points > 0 && points > member.Contact.Account.PointBalance, StatusCode.Error, "The card has " + member?.Contact.Account.PointBalance + " points; the payment needs " + points);
            if (member != null)
            {
                member.Contact.Account.PointBalance += (long)Math.Floor(paidByCard * data.PointsEarnedPercent / 100 / data.PointRate) - points;
            }

            bool isPaid = paid > 0 && Round(paid) >= total;
            string number = (orders.Count + 1).ToString("D6", CultureInfo.InvariantCulture);
            var entry = new SalesEntry
            {
                Id = "SPG" + number,
                IdType = DocumentIdType.Order,
                StoreId = store.Id,
                CustomerOrderNo = "CO" + number,
                DocumentRegTime = DateTime.Now,
                Status = isPaid ? SalesEntryStatus.Complete : SalesEntryStatus.Pending,
                LineCount = lines.Count,
                TotalAmount = total,
                Lines = lines.Select(x => new SalesEntryLine
                {
                    Id = x.LineNumber.ToString(CultureInfo.InvariantCulture),
                    ItemId = x.ItemId,
                    ItemDescription = x.ItemDescription,
                    VariantId = x.VariantId,
                    VariantDescription = itemData[x.ItemId].Variants.FirstOrDefault(v => v.Id == x.VariantId)?.Description,
                    UomId = x.UomId,
                    Quantity = x.Quantity,
                    Price = x.Price,
                    DiscountAmount = x.DiscountAmount,
                    Amount = x.Amount
                }).ToList()
            };
            orders.Add(new OrderRecord
            {
                Entry = entry,
                CardId = member?.CardId,
                ContactId = member?.Contact.Id,
                Paid = isPaid,
                StoreSequence = orders.Count(x => x.Entry.StoreId == store.Id) + 1
            });
            return entry;
        }

        /// <summary>
        /// The till has scanned the order's code: the order is delivered, and paid unless the
        /// till says otherwise.
        /// </summary>
        private bool OrderDeliver(string customerOrderNo, bool paid)
        {
            var order = FindOrder(customerOrderNo);
            order.Delivered = true;
            if (paid)
            {
                order.Paid = true;
                order.Entry.Status = SalesEntryStatus.Complete;
            }

            return true;
        }

        /// <summary>
        /// The card's purchases, newest first, without their lines.
        /// </summary>
        private List<SalesEntry> SalesEntries(string cardId, int max)
        {
            Card(cardId);
            return orders.Where(x => x.CardId == cardId)
                .OrderByDescending(x => x.Entry.DocumentRegTime)
                .Take(max > 0 ? max : int.MaxValue)
                .Select(x => Summary(x.Entry))
                .ToList();
        }
    }
}
