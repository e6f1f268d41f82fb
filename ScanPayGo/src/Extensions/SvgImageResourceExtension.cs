/*
 * Turns an SVG resource name given in XAML into an SvgImageSource loaded from an assembly's
 * embedded resources. The width is fixed at 100, and the height is scaled by a factor picked from
 * the file-name ending.
 */
using System;
using System.Reflection;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ScanPayGo.Extensions
{
    /// <summary>
    /// Marking Source as the content property lets XAML pass the resource name as the extension's
    /// positional content.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class SvgImageResourceExtension  : IMarkupExtension
    {
        public string Source { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            int width = 100;
            int height = 100;

            // With no resource name there is nothing to load, so the target property gets null.
            if (Source == null)
            {
                return null;
            }

            // Only the first matching suffix applies, and names that match none keep a height of
            // 100.
            if (Source.EndsWith("accept.svg"))
            {
                decimal acceptImageMultiplier = 1.365275m;
                // The int cast truncates, so 100 × 1.365275 = 136.5275 becomes 136.
                height = (int)(height * acceptImageMultiplier);
            }
            else if (Source.EndsWith("checkout.svg"))
            {
                decimal checkoutImageMultiplier = 1.16004m;
                height = (int)(height * checkoutImageMultiplier);
            }
            else if (Source.EndsWith("scan_barcode.svg"))
            {
                decimal scanBarcodeImageMultiplier = 1.6071178438950999974060335659m;
                height = (int)(height * scanBarcodeImageMultiplier);
            }
            else if (Source.EndsWith("more.svg"))
            {
                decimal moreImageMultiplier = 7.0008401008120974516942033044m;
                height = (int)(height * moreImageMultiplier);
            }
            else if (Source.EndsWith("searchitems.svg"))
            {
                decimal searchItemsImageMultiplier = 7.0008401008120974516942033044m;
                height = (int)(height * searchItemsImageMultiplier);
            }
            else if (Source.EndsWith("payhand.svg"))
            {
                decimal payHandImageMultiplier = 1.333525m;
                height = (int)(height * payHandImageMultiplier);
            }
            else if (Source.EndsWith("select_shopping_lists.svg"))
            {
                decimal selectShoppingListsImageMultiplier = 0.8773333333333333333333333333m;
                height = (int)(height * selectShoppingListsImageMultiplier);
            }

            // The resource is looked up in the assembly that defines ImageResourceExtension.
            return SvgImageSource.FromResource(Source, typeof(ImageResourceExtension).GetTypeInfo().Assembly, height, width, true, null);
        }
    }
}
