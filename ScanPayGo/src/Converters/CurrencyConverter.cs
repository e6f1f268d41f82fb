/*
 * Shows a bound number as a currency amount through AppData.FormatAmount; it does not convert
 * back.
 */
using System;
using System.Globalization;
using ScanPayGo.Utils;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Amounts are shown in the currency of the environment, e.g. 1234 gives "1.234 kr.".
            if (value == null)
            {
                // Null shows nothing rather than a zero amount.
                return string.Empty;
            }
            // A string is parsed with the invariant culture, so "12.5" means twelve and a half in
            // any device language.
            return AppData.FormatAmount(System.Convert.ToDecimal(value, CultureInfo.InvariantCulture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
