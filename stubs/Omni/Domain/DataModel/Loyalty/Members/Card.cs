// Stand-in for the maker's client framework: a member's loyalty card.
namespace MelriVik.Omni.Domain.DataModel.Loyalty.Members
{
    public class Card
    {
        public string Id { get; set; }
    }
}
