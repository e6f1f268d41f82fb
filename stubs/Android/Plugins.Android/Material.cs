// Stand-in for XF.Material on Android: its start-up call.
using Android.Content;
using Android.OS;

namespace XF.Material.Droid
{
    public static class Material
    {
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}
