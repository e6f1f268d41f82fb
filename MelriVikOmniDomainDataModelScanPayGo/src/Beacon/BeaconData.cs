namespace MelriVik.Omni.Domain.DataModel.ScanPayGo.Beacon
{
    /// <summary>
    /// A known beacon and what it stands for: Data is the store id for a Store beacon. A Major or
    /// Minor of 0 matches any value.
    /// </summary>
    public class BeaconData
    {
        public enum BeaconDataType
        {
            Major = 0,
            Store = 1
        }

        public BeaconDataType DataType { get; set; }
        public string Data { get; set; }
        public string Uuid { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
    }
}
