/*
 * Forwards gate and profile security checks to a remote service. Each method packs its arguments
 * into an anonymous object and passes it, with a fixed method name, to the inherited PostData,
 * then returns that call's typed result.
 */
using MelriVik.Omni.Domain.Services.ScanPayGo.Security;

namespace Infrastructure.Data.Omniservice.ScanPayGo.Security
{
    public class SecurityRepository : MelriVik.Omni.Infrastructure.Data.Omniservice.Base.BaseRepository, ISecurityRepository
    {
        public bool SecurityCheckProfile(string orderNo, string storeNo)
        {
            string methodName = "SecurityCheckProfile";
            // The property names of the anonymous object come from the parameter names, so
            // renaming a parameter changes the field names sent in the payload.
            object parameters = new { orderNo, storeNo };
            return PostData<bool>(parameters, methodName);
        }

        public string OpenGate(string qrCode, string storeNo, string devLocation, string memberAccount, bool exitWithoutShopping, bool isEntering)
        {
            string methodName = "OpenGate";
            object parameters = new { qrCode, storeNo, devLocation, memberAccount, exitWithoutShopping, isEntering };
            return PostData<string>(parameters, methodName);
        }
    }
}
