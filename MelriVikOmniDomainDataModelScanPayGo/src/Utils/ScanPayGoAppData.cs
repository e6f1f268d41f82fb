using MelriVik.Omni.Domain.DataModel.ScanPayGo.Setup;

namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils
{
    /// <summary>
    /// App-wide state that the routing and the platform code share with the pages.
    /// </summary>
    public static class ScanPayGoAppData
    {
        /// <summary>
        /// The current store's setup; defaults until a setup has been loaded.
        /// </summary>
        public static ScanPayGoSetup AppSetup { get; set; } = new ScanPayGoSetup();

        /// <summary>
        /// Set by the platform code before the app starts.
        /// </summary>
        public static ScanPayGoDeviceType DeviceType { get; set; } = ScanPayGoDeviceType.CustomerOwned;
    }
}
