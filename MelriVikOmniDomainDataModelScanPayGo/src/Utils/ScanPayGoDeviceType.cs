namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Utils
{
    /// <summary>
    /// What the app runs on. A retail-owned device (ROD) is a store's handheld scanner; POS is a
    /// device at the till. The numbers are the values of the DeviceType flag.
    /// </summary>
    public enum ScanPayGoDeviceType
    {
        CustomerOwned = 0,
        RetailOwned = 1,
        Rod = RetailOwned,
        POS = 2
    }
}
