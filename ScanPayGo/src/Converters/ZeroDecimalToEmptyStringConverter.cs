using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ZeroDecimalToEmptyStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A zero weight shows an empty field, so the user types into it without deleting a 0.
            var number = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return number == 0 ? string.Empty : number.ToString("0.###", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.TryParse((string)value, NumberStyles.Number, culture, out var number) ? number : 0m;
        }
    }
}
