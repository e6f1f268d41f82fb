// Stand-in for the Plugin.PayCards library: the camera card scanner, which reads no card on this device.
using System.Threading.Tasks;

namespace Plugin.PayCards
{
    public static class CrossPayCards
    {
        public static IPayCards Current { get; } = new NoCardScanner();
    }

    public interface IPayCards
    {
        /// <summary>
        /// Answers null when the scan is cancelled.
        /// </summary>
        Task<PayCard> ScanAsync();
    }

    public class PayCard
    {
        public string CardNumber { get; set; }

        public string ExpirationDate { get; set; }
    }

    /// <summary>
    /// There is no camera to hold a card to, so every scan ends as cancelled.
    /// </summary>
    internal class NoCardScanner : IPayCards
    {
        public Task<PayCard> ScanAsync()
        {
            return Task.FromResult<PayCard>(null);
        }
    }
}
