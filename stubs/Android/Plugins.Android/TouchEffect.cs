// Stand-in for TouchEffect on Android: the call that keeps the effect from being linked away.
namespace TouchEffect.Android
{
    public static class TouchEffectPreserver
    {
        public static void Preserve()
        {
        }
    }
}
