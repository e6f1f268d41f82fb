/*
 * A button with its own Clicked event, raised with empty arguments whenever OnClicked is called.
 */
using System;
using Xamarin.Forms;

namespace ScanPayGo.Views
{
    public class FacebookLoginButton : Button
    {
        public event EventHandler Clicked;

        public FacebookLoginButton()
        {
        }

        public virtual void OnClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
