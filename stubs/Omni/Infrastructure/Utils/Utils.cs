// Stand-in for the maker's client framework: setting up the commerce service connection and checking it.
using System.Threading.Tasks;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Utils
{
    public class Utils
    {
        public enum AppType
        {
            ScanPayGo = 0
        }

        /// <summary>
        /// Points every later service call at url, with lsKey; timeout in seconds, 0 for the
        /// default (30 s).
        /// </summary>
        public static void InitWebService(string deviceId, AppType appType, string url, string lsKey, int timeout, string language)
        {
            ConfigStatic.DeviceId = deviceId ?? string.Empty;
            ConfigStatic.Url = url;
            ConfigStatic.LsKey = lsKey ?? string.Empty;
            ConfigStatic.Timeout = timeout > 0 ? timeout : ConfigStatic.DefaultTimeout;
            ConfigStatic.Language = language ?? string.Empty;
        }

        /// <summary>
        /// Asks the service at ConfigStatic.Url for its "Ping" answer (a text saying what answered);
        /// throws LSOmniException when it cannot be reached.
        /// </summary>
        public Task<string> PingServerAsync()
        {
            return Task.Run(() => new PingRepository().Ping());
        }

        private class PingRepository : BaseRepository
        {
            public string Ping()
            {
                return PostData<string>(new { }, "Ping");
            }
        }
    }
}
