/*
 * Attached string property HexColor that retints an SvgCachedImage: each change of the value is
 * written into the image's first transformation, which is cast to TintTransformation.
 */
using System;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace ScanPayGo.Utils
{
    public static class StatusTypeToColorBehavior
    {
        public static readonly BindableProperty HexColorProperty = BindableProperty.CreateAttached("HexColor", typeof(string), typeof(StatusTypeToColorBehavior), string.Empty, propertyChanged: OnHexColorChanged);

        public static string GetHexColor(BindableObject view)
        {
            return (string)view.GetValue(HexColorProperty);
        }

        public static void SetHexColor(BindableObject view, string value)
        {
            view.SetValue(HexColorProperty, value);
        }

        static void OnHexColorChanged(BindableObject view, Object oldValue, Object newValue)
        {
            // Bindable objects that are not SvgCachedImage are ignored; for an image, the first
            // transformation must exist and be a TintTransformation or the cast throws.
            if (view is SvgCachedImage image)
            {
                ((TintTransformation)image.Transformations[0]).HexColor = (string)newValue;
            }
        }
    }
}
