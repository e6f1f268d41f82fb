// Stand-in for the maker's client framework: one line of a basket or shopping list.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Domain.DataModel.Loyalty.Items;
using Newtonsoft.Json;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneListItem : Entity
    {
        private decimal quantity;
        private decimal price;
        private decimal discountAmount;
        private bool qtyIsVisible;

        public OneListItem()
        {
            Id = Guid.NewGuid().ToString();
        }

        public OneListItem(LoyItem item, decimal quantity)
            : this(item, quantity, false, false)
        {
        }

        /// <summary>
        /// A line for the item's selected variant and unit (the sales unit when none is
        /// selected), priced from the item's prices. An immutable line (a weighed item) keeps its
        /// quantity and is never merged with another line; a manual line is free text that is
        /// not in the catalogue.
        /// </summary>
        public OneListItem(LoyItem item, decimal quantity, bool immutable, bool isManualItem)
            : this()
        {
            ItemId = item.Id;
            ItemDescription = item.Description;
            Image = item.DefaultImage;

            if (item.SelectedVariant != null)
            {
                if (string.IsNullOrEmpty(item.SelectedVariant.ItemId))
                {
                    item.SelectedVariant.ItemId = item.Id;
                }
                VariantRegistration = item.SelectedVariant;
                VariantId = item.SelectedVariant.Id;
            }

            var unit = item.SelectedUnitOfMeasure ?? item.SalesUom;
            if (unit != null)
            {
                UnitOfMeasureId = unit.Id;
                UnitOfMeasureDescription = string.IsNullOrEmpty(unit.ShortDescription) ? unit.DisplayString : unit.ShortDescription;
            }

            Price = item.AmtFromVariantsAndUOM(VariantId, UnitOfMeasureId);
            Quantity = quantity;
            Immutable = immutable;
            IsManualItem = isManualItem;
        }

        public string ItemId { get; set; }
        public string ItemDescription { get; set; }
        public string VariantId { get; set; }
        public string UnitOfMeasureId { get; set; }
        public string UnitOfMeasureDescription { get; set; }

        /// <summary>
        /// Where the item sits in the store and its product group; filled in by the service.
        /// </summary>
        public string Location { get; set; }
        public string ProductGroup { get; set; }

        /// <summary>
        /// Weight for immutable (weighed) lines, otherwise a count.
        /// </summary>
        public decimal Quantity
        {
            get => quantity;
            set
            {
                quantity = value;
                NotifyPropertyChanged(nameof(Quantity));
                NotifyPropertyChanged(nameof(DisplayQty));
                NotifyPropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// Unit price.
        /// </summary>
        public decimal Price
        {
            get => price;
            set
            {
                price = value;
                NotifyPropertyChanged(nameof(Price));
                NotifyPropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// Discount on the whole line, as the service calculated it.
        /// </summary>
        public decimal DiscountAmount
        {
            get => discountAmount;
            set
            {
                discountAmount = value;
                NotifyPropertyChanged(nameof(DiscountAmount));
                NotifyPropertyChanged(nameof(ItemHasDiscount));
                NotifyPropertyChanged(nameof(Amount));
            }
        }

        /// <summary>
        /// What the line costs: unit price times quantity, less the discount.
        /// </summary>
        public decimal Amount => Price * Quantity - DiscountAmount;

        /// <summary>
        /// A weighed line counts as one piece.
        /// </summary>
        [JsonIgnore]
        public decimal DisplayQty => Immutable ? 1 : Quantity;

        [JsonIgnore]
        public bool ItemHasDiscount => DiscountAmount != 0;

        [JsonIgnore]
        public bool ItemHasVariant => !string.IsNullOrEmpty(VariantId);

        [JsonIgnore]
        public string VariantDescription => VariantRegistration?.ToString() ?? string.Empty;

        public bool Immutable { get; set; }
        public bool IsManualItem { get; set; }

        /// <summary>
        /// Screen state: whether the quantity buttons of this line are showing.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public bool QtyIsVisible
        {
            get => qtyIsVisible;
            set
            {
                qtyIsVisible = value;
                NotifyPropertyChanged(nameof(QtyIsVisible));
            }
        }

        public ImageView Image { get; set; }
        public VariantRegistration VariantRegistration { get; set; }
        public List<OneListItemSubLine> OnelistSubLines { get; set; } = new List<OneListItemSubLine>();
        public List<OneListItemDiscount> OnelistItemDiscounts { get; set; } = new List<OneListItemDiscount>();

        /// <summary>
        /// A copy with the same id and values, so it can be changed without changing this line;
        /// image and variant are shared.
        /// </summary>
        public OneListItem Clone()
        {
            return new OneListItem
            {
                Id = Id,
                ItemId = ItemId,
                ItemDescription = ItemDescription,
                VariantId = VariantId,
                UnitOfMeasureId = UnitOfMeasureId,
                UnitOfMeasureDescription = UnitOfMeasureDescription,
                Location = Location,
                ProductGroup = ProductGroup,
                Quantity = Quantity,
                Price = Price,
                DiscountAmount = DiscountAmount,
                Immutable = Immutable,
                IsManualItem = IsManualItem,
                Image = Image,
                VariantRegistration = VariantRegistration,
                OnelistSubLines = new List<OneListItemSubLine>(OnelistSubLines ?? new List<OneListItemSubLine>()),
                OnelistItemDiscounts = new List<OneListItemDiscount>(OnelistItemDiscounts ?? new List<OneListItemDiscount>())
            };
        }

        /// <summary>
        /// Same item and same variant (no variant matches no variant); unit and quantity are not
        /// compared.
        /// </summary>
        public bool HaveTheSameItemAndVariant(OneListItem other)
        {
            if (other == null)
                return false;

            return string.Equals(ItemId ?? string.Empty, other.ItemId ?? string.Empty, StringComparison.Ordinal)
                && string.Equals(VariantId ?? string.Empty, other.VariantId ?? string.Empty, StringComparison.Ordinal);
        }
    }
}
