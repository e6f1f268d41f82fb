// Stand-in for the XF.Material library: the material-styled button, a plain Xamarin.Forms Button.
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialButton : Button
    {
    }
}
