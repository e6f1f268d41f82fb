/*
 * An empty IVisual type, usable as a Xamarin.Forms Visual value.
 */
using Xamarin.Forms;

namespace ScanPayGo.Views
{
    public class CustomVisual : IVisual
    {
        public CustomVisual()
        {
        }
    }
}
