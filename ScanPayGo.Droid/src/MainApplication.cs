/*
 * Starts Shiny with ShinyBeaconStartup when the process is created, before any activity runs; the
 * IntPtr constructor lets the Android runtime create the managed instance.
 */
using System;

using Android.App;
using Android.Runtime;
using Com.Braintreepayments.Api;
using ScanPayGo.Utils;

namespace ScanPayGo.Droid
{
    //You can specify additional application information in this attribute
    [Application(UsesCleartextTraffic = true)]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          :base(handle, transfer)
        {
        }
        public override void OnCreate()
        {
            base.OnCreate();
            Shiny.AndroidHooks.ShinyOnCreate(this, new ShinyBeaconStartup());
        }
    }
}
