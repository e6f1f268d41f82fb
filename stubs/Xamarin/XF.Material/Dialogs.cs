// Stand-in for the XF.Material library: its dialogs namespace, which the app names in a using but takes nothing from.
namespace XF.Material.Forms.UI.Dialogs
{
    internal static class DialogsNamespace
    {
    }
}
