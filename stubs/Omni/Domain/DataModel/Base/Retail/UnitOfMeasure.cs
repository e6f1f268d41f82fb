// Stand-in for the maker's client framework: a unit an item is sold in.
namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    public class UnitOfMeasure
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }

        public string DisplayString
        {
            get
            {
                if (!string.IsNullOrEmpty(Description))
                    return Description;
                if (!string.IsNullOrEmpty(ShortDescription))
                    return ShortDescription;
                return Id;
            }
        }
    }
}
