// Stand-in for the FFImageLoading.Svg.Forms library: the cached image view for SVG images.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>
    /// Takes the same sources as CachedImage, "resource://NAME" for an SVG embedded in the app
    /// included.
    /// </summary>
    public class SvgCachedImage : CachedImage
    {
    }
}
