// Stand-in for the maker's client framework: a basket or shopping (wish) list.
using System;
using System.Collections.Generic;
using System.Linq;
using MelriVik.Omni.Domain.DataModel.Base.Base;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using Newtonsoft.Json;

namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public class OneList : Entity
    {
        private List<OneListItem> items = new List<OneListItem>();
        private decimal totalAmount;
        private bool isChecked;

        public OneList()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Description { get; set; }
        public string CardId { get; set; }
        public string StoreId { get; set; }
        public ListType ListType { get; set; }

        /// <summary>
        /// Screen state: whether the shopper has picked this list.
        /// </summary>
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        public List<OneListItem> Items
        {
            get => items;
            set
            {
                items = value ?? new List<OneListItem>();
                NotifyPropertyChanged(nameof(Items));
            }
        }

        public List<OneListLink> CardLinks { get; set; } = new List<OneListLink>();
        public List<OneListPublishedOffer> PublishedOffers { get; set; } = new List<OneListPublishedOffer>();

        /// <summary>
        /// Sum of the line amounts, as of the last CalculateBasket.
        /// </summary>
        public decimal TotalAmount
        {
            get => totalAmount;
            set
            {
                totalAmount = value;
                NotifyPropertyChanged(nameof(TotalAmount));
            }
        }

        /// <summary>
        /// The names of the people the list is shared with, e.g. "Anna, Jon".
        /// </summary>
        [JsonIgnore]
        public string GetNamesFromCardLinks
        {
            get
            {
                return string.Join(", ", (CardLinks ?? new List<OneListLink>())
                    .Select(x => string.IsNullOrEmpty(x.Name) ? x.CardId : x.Name)
                    .Where(x => !string.IsNullOrEmpty(x)));
            }
        }

        /// <summary>
        /// Adds a line. With merge set, a line of the same item, variant and unit that is not
        /// immutable takes the quantity instead of a new line being added; an immutable (weighed)
        /// line is always a line of its own. Totals are recalculated.
        /// </summary>
        public void AddItem(OneListItem item, bool merge)
        {
            if (item == null)
                return;

            OneListItem existing = null;
            if (merge && !item.Immutable)
            {
                existing = Items.FirstOrDefault(x => !x.Immutable
                    && x.HaveTheSameItemAndVariant(item)
                    && string.Equals(x.UnitOfMeasureId ?? string.Empty, item.UnitOfMeasureId ?? string.Empty, StringComparison.Ordinal));
            }

            if (existing != null)
            {
                existing.Quantity += item.Quantity;
            }
            else
            {
                Items.Add(item);
            }

            CalculateBasket();
        }

        /// <summary>
        /// Removes the line (nothing happens for null or a line not in the list) and recalculates.
        /// </summary>
        public void RemoveItem(OneListItem item)
        {
            if (item != null)
            {
                Items.Remove(item);
            }

            CalculateBasket();
        }

        /// <summary>
        /// Recalculates the total from the lines. Lines that show the same image or variant are
        /// made to share one object of it, as the local database keeps each image and variant
        /// once.
        /// </summary>
        public void CalculateBasket()
        {
            ShareImagesAndVariants();
            TotalAmount = Items.Sum(x => x.Amount);
        }

        /// <summary>
        /// Empties the list (after checkout); the list keeps its id, card and store.
        /// </summary>
        public void Clear()
        {
            Items = new List<OneListItem>();
            PublishedOffers = new List<OneListPublishedOffer>();
            TotalAmount = 0;
        }

        private void ShareImagesAndVariants()
        {
            var images = new Dictionary<string, ImageView>();
            var variants = new Dictionary<string, VariantRegistration>();
            foreach (var line in Items)
            {
                if (line.Image != null && !string.IsNullOrEmpty(line.Image.Id))
                {
                    if (images.TryGetValue(line.Image.Id, out var image))
                        line.Image = image;
                    else
                        images.Add(line.Image.Id, line.Image);
                }

                if (line.VariantRegistration != null)
                {
                    var key = line.VariantRegistration.Id + "\u0001" + line.VariantRegistration.ItemId;
                    if (variants.TryGetValue(key, out var variant))
                        line.VariantRegistration = variant;
                    else
                        variants.Add(key, line.VariantRegistration);
                }
            }
        }
    }
}
