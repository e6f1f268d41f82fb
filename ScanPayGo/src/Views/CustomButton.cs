/*
 * A button with Pressed and Released events; calling OnPressed raises Pressed with empty event
 * arguments.
 */
using System;
using Xamarin.Forms;

namespace ScanPayGo.Views
{
    public class CustomButton : Button
    {
        public event EventHandler Pressed;

        public event EventHandler Released;

        public virtual void OnPressed()
        {
            Pressed?.Invoke(this, EventArgs.Empty);
        }
    }
}
