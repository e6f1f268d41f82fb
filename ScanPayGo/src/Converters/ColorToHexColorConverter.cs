/*
 * Builds an ARGB hex string such as #FF7F0000 from a Xamarin.Forms Color for one-way bindings; the
 * color is read from the converter parameter rather than the bound value, and ConvertBack returns
 * null.
 */
using System;
using System.Globalization;
using MelriVik.Omni.Domain.DataModel.Base.Hierarchies;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;
using ScanPayGo.Pages.ShoppingList;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ColorToHexColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = (Color)parameter;
            //convert to byte from dec's
            var red = (int)(color.R * 255);
            var green = (int)(color.G* 255);
            var blue = (int)(color.B * 255);
            var alpha = (int)(color.A * 255);
            // Alpha is written first, then red, green and blue, two hex digits each; a channel of
            // 0.5 becomes 127.5, truncated by the int cast to 127, written 7F.
            return string.Format("#{0:x2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
