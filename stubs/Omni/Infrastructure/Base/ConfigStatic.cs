// Stand-in for the maker's client framework: where and how the commerce service is reached.
namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Base
{
    public static class ConfigStatic
    {
        public const int DefaultTimeout = 30;

        /// <summary>
        /// Base address of the JSON service, e.g. "http://host/commerceservice/ucjson.svc"; an
        /// operation is posted to Url + "/" + operation name.
        /// </summary>
        public static string Url { get; set; }

        /// <summary>
        /// Sent with every call in the LSRETAILKEY header.
        /// </summary>
        public static string LsKey { get; set; } = string.Empty;

        /// <summary>
        /// Seconds a call may take before it fails as a communication failure.
        /// </summary>
        public static int Timeout { get; set; } = DefaultTimeout;

        public static string DeviceId { get; set; } = string.Empty;
        public static string Language { get; set; } = string.Empty;
    }
}
