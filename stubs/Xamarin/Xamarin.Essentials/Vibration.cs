// Stand-in for Xamarin.Essentials: the vibration motor, which this device does not have.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate()
        {
        }

        public static void Vibrate(TimeSpan duration)
        {
        }
    }
}
