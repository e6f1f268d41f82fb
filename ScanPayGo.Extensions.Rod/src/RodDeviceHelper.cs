/*
 * Decides whether a device counts as Rod hardware by exact, case-sensitive comparison of its
 * device or model name.
 */
namespace ScanPayGo.Extensions.Rod
{
    public class RodDeviceHelper
    {
        public static bool IsRodDevice(string device, string model)
        {
            if (device == "TC70x")
            {
                return true;
            }
            else if (device == "PS20JP" || model == "PS20J")
            {
                return true;
            }
            // Null or unmatched names fall through to false.
            return false;
        }
    }
}
