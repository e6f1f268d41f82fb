// Stand-in for the Plugin.Fingerprint library: the fingerprint sensor, which this device does not have.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new NoFingerprint();
    }

    /// <summary>
    /// No fingerprint is enrolled: availability answers so, and an authentication is not granted.
    /// </summary>
    internal class NoFingerprint : IFingerprint
    {
        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(FingerprintAvailability.NoFingerprint);
        }

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            return Task.FromResult(new FingerprintAuthenticationResult(false));
        }
    }
}
