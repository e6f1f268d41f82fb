// Stand-in for the maker's client framework: the card provider's client token the commerce service hands out.
namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Payment
{
    public class ClientToken
    {
        public string Token { get; set; }

        /// <summary>
        /// The provider's customer the token was made for (a new one when none was given).
        /// </summary>
        public string CustomerId { get; set; }
    }
}
