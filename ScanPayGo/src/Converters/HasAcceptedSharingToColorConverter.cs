/*
 * Maps a LinkStatus value to a color: ACCEPTED gives white and every other status gives light
 * gray; the value is unboxed directly, so it must be a LinkStatus.
 */
using System;
using System.Globalization;
using MelriVik.Omni.Domain.DataModel.Loyalty.Baskets;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class HasAcceptedSharingToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((LinkStatus)value == LinkStatus.ACCEPTED)
            {
                return Color.White;
            }
            else
                return Color.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
