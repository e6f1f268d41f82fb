/*
 * Converts between a decimal and text in the binding's culture for an editable field.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Shows at most two decimals and no trailing zeros, e.g. 2.50 gives "2.5".
            if (value == null)
            {
                return string.Empty;
            }
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("0.##", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text that does not parse, empty text included, gives 0, e.g. "abc" gives 0m; a third
            // decimal that is typed is kept, though Convert shows only two.
            return decimal.TryParse((string)value, NumberStyles.Number, culture, out var number) ? number : 0m;
        }
    }
}
