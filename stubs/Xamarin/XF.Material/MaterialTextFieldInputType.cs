// Stand-in for the XF.Material library: the kinds of input a MaterialTextField takes.
namespace XF.Material.Forms.UI
{
    public enum MaterialTextFieldInputType
    {
        Default,
        Numeric,
        Password,
        NumericPassword
    }
}
