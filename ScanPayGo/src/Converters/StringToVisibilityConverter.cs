/*
 * Turns a string into a bool for visibility: by default a non-empty string gives true, and null or
 * empty gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visibility = true;
            // A bool parameter of false inverts the result, so an empty string then gives true.
            if (parameter != null)
            {
                visibility = (bool)parameter;
            }
            if (string.IsNullOrEmpty((string)value))
            {
                return !visibility;
            }
            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
