/*
 * Formats a bound value with a composite format passed as the converter parameter; one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is the format, e.g. "{0} items".
            if (parameter == null)
            {
                // With no format, it returns the value's own text, or null for null.
                return value?.ToString();
            }
            // A parameter that is not a string throws on the cast, and a format naming {1} throws
            // FormatException.
            return string.Format(culture, (string)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
