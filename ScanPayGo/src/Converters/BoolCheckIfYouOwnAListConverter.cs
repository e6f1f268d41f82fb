using System;
using System.Globalization;
using ScanPayGo.Strings;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class BoolCheckIfYouOwnAListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Marks the owner of a shared list; other people get no mark.
            return (bool)value ? AppResources.ContactList_Owner : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
