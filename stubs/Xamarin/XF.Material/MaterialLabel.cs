// Stand-in for the XF.Material library: the material-styled label, a plain Xamarin.Forms Label.
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialLabel : Label
    {
    }
}
