// Stand-in for the maker's client framework: one line of a sale.
using System.ComponentModel;
using MelriVik.Omni.Domain.DataModel.Base.Retail;

namespace MelriVik.Omni.Domain.DataModel.Base.SalesEntries
{
    /// <summary>
    /// The receipt page ticks lines and fills in their images after showing them, so those two
    /// values tell bound views when they change.
    /// </summary>
    public class SalesEntryLine : INotifyPropertyChanged
    {
        private bool isChecked;
        private ImageView image;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public string ItemId { get; set; }
        public string ItemDescription { get; set; }
        public string VariantId { get; set; }
        public string VariantDescription { get; set; }
        public string UomId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal DiscountAmount { get; set; }

        /// <summary>
        /// What the customer paid for the line, discount taken off.
        /// </summary>
        public decimal Amount { get; set; }

        public bool ItemHasDiscount => DiscountAmount != 0;

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }

        public ImageView Image
        {
            get => image;
            set
            {
                image = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Image)));
            }
        }
    }
}
