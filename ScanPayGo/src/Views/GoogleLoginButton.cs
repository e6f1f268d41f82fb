/*
 * A vertical StackLayout used as a login button; within this class, its Clicked event fires only
 * when OnPressed is called.
 */
using System;
using Xamarin.Forms;

namespace ScanPayGo.Views
{
    public class GoogleLoginButton : StackLayout
    {
        public event EventHandler Clicked;

        public GoogleLoginButton()
        {
            Orientation = StackOrientation.Vertical;
        }

        public virtual void OnPressed()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
