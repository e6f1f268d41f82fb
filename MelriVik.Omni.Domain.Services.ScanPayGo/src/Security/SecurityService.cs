/*
 * Gives async access to an injected ISecurityRepository: each public method runs its private
 * synchronous counterpart on the thread pool, which passes every argument unchanged to the
 * repository and returns its result.
 */
using System;
using System.Threading.Tasks;

namespace MelriVik.Omni.Domain.Services.ScanPayGo.Security
{
    public class SecurityService
    {
        /// <summary>
        /// Set only by the constructor; a null repository is not caught here and only shows up when
        /// a call runs.
        /// </summary>
        private ISecurityRepository repository;

        public SecurityService(ISecurityRepository repository)
        {
            this.repository = repository;
        }

        private bool SecurityCheckProfile(string orderNo, string storeNo)
        {
            return repository.SecurityCheckProfile(orderNo, storeNo);
        }

        public async Task<bool> SecurityCheckProfileAsync(string orderNo, string storeNo)
        {
            return await Task.Run(() => SecurityCheckProfile(orderNo, storeNo));
        }

        private string OpenGate(string qrCode, string storeNo, string devLocation, string memberAccount, bool exitWithoutShopping, bool isEntering)
        {
            return repository.OpenGate(qrCode, storeNo, devLocation, memberAccount, exitWithoutShopping, isEntering);
        }

        public async Task<string> OpenGateAsync(string qrCode, string storeNo, string devLocation, string memberAccount, bool exitWithoutShopping, bool isEntering)
        {
            // An exception thrown by the repository is captured by Task.Run and rethrown when the
            // returned task is awaited.
            return await Task.Run(() => OpenGate(qrCode, storeNo, devLocation, memberAccount, exitWithoutShopping, isEntering));
        }
    }
}
