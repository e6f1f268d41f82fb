/*
 * Formats a OneListItem's quantity with its unit for display, preferring the unit description over
 * the unit id; null, non-item values and items with neither unit give an empty string.
 */
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class OneListItemWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            if (value is OneListItem item)
            {
                if (string.IsNullOrEmpty(item.UnitOfMeasureDescription))
                {
                    if (string.IsNullOrEmpty(item.UnitOfMeasureId))
                    {
                        return "";
                    }
                    // The 0.## format keeps at most two decimals and drops trailing zeros: a
                    // quantity of 1.50 with unit id KG shows 1.5 KG, and 2 shows 2 KG.
                    return $"{item.Quantity:0.##} {item.UnitOfMeasureId}";
                }
                return $"{item.Quantity:0.##} {item.UnitOfMeasureDescription}";
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
