/*
 * Declares the two calls SecurityService forwards unchanged: a profile check by order and store,
 * and a gate request returning a string.
 */
namespace MelriVik.Omni.Domain.Services.ScanPayGo.Security
{
    public interface ISecurityRepository
    {
        bool SecurityCheckProfile(string orderNo, string storeNo);
        string OpenGate(string qrCode, string storeNo, string devLocation, string memberAccount, bool exitWithoutShopping, bool isEntering);
    }
}
