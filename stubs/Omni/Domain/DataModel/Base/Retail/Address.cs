// Stand-in for the maker's client framework: a postal address.
namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    public class Address
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
        public string CellPhoneNumber { get; set; }
    }
}
