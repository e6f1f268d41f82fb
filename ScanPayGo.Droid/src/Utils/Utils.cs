/*
 * Empty class with only a parameterless constructor; it holds no state or behaviour.
 */
namespace ScanPayGo.Droid.Utils
{
    public class Utils
    {
        public Utils()
        {
        }
    }
}
