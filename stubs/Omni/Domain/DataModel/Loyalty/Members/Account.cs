// Stand-in for the maker's client framework: a member's loyalty account.
namespace MelriVik.Omni.Domain.DataModel.Loyalty.Members
{
    public class Account
    {
        public string Id { get; set; }
        public long PointBalance { get; set; }
    }
}
