// Stand-in for the maker's client framework: kinds of lists and states of a list's sharing links.
namespace MelriVik.Omni.Domain.DataModel.Loyalty.Baskets
{
    public enum ListType
    {
        Basket = 0,
        Wish = 1,

        /// <summary>
        /// The app's shopping lists are the service's wish lists.
        /// </summary>
        Shopping = Wish
    }

    /// <summary>
    /// The state of a card's link to a shared list, and the change asked for when linking.
    /// An invitation is pending until the invited card accepts it.
    /// </summary>
    public enum LinkStatus
    {
        Accepted = 0,
        ACCEPTED = Accepted,
        Invited = 1,
        PENDING = Invited,
        DELETE = 2,
        Leave = 3
    }
}
