namespace ScanPayGo.Extensions
{
    /// <summary>
    /// Names the assembly that holds the embedded images under Resources.
    /// </summary>
    public class ImageResourceExtension
    {
    }
}
