// Stand-in for Rg.Plugins.Popup on Android: its start-up call and the back press that the top popup takes first.
using System;
using System.Linq;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
        }

        /// <summary>
        /// With a popup open, the top one gets the back press and is closed unless it keeps it;
        /// with none, the handler runs.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popupNavigation = PopupNavigation.Instance;
            if (popupNavigation.PopupStack.Count > 0)
            {
                if (!popupNavigation.PopupStack.Last().SendBackButtonPressed())
                {
                    Device.BeginInvokeOnMainThread(async () => await popupNavigation.PopAsync());
                }
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
