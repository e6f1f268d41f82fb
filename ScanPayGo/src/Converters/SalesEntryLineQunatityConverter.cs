/*
 * Shows a sales entry line's quantity with its unit in the binding's culture; one-way, and
 * anything other than a line gives empty text.
 */
using System;
using System.Globalization;
using MelriVik.Omni.Domain.DataModel.Base.SalesEntries;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class SalesEntryLineQunatityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The quantity with its unit of measure, e.g. "2" or "0.75 KG".
            var line = value as SalesEntryLine;
            if (line == null)
            {
                return string.Empty;
            }
            // Shows up to three decimals with no trailing zeros; Trim removes the space left when
            // UomId is empty or null, so 2 with no unit gives "2".
            return (line.Quantity.ToString("0.###", culture) + " " + line.UomId).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
