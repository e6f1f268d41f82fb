// Stand-in for Plugin.Fingerprint on Android: the resolver of the activity that would show the fingerprint dialog.
using System;
using Android.App;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprintActivity
    {
        private static Func<Activity> activityResolver;

        extension(CrossFingerprint)
        {
            public static void SetCurrentActivityResolver(Func<Activity> resolver)
            {
                activityResolver = resolver;
            }
        }
    }
}
