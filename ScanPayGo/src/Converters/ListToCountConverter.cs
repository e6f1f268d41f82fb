/*
 * Reports how many items a bound IList holds, either as a number or formatted into a string.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class ListToCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = (IList)value;
            int count = 0;
            // A null list counts as 0.
            if (list != null)
            {
                count = list.Count;
            }
            // The parameter is a composite format string: with {0} items and three entries the
            // result is 3 items; without a parameter the boxed int is returned.
            if (parameter != null)
            {
                return string.Format((string)parameter, count);
            }
            return count;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
