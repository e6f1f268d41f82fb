/*
 * Turns an image id into an image URL on the configured service, using the CardImageSize
 * application resource for both width and height.
 */
using System;
using System.Globalization;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;
using Xamarin.Forms;

namespace ScanPayGo.Converters
{
    public class IdToUrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {          
            // With id abc and a size of 200, ConfigStatic.Url is followed by
            // /ImageStreamGetById?id=abc&width=200&height=200.
            var imageSize = Application.Current.Resources["CardImageSize"];

            var innerValue = (string)value;

            return ConfigStatic.Url + string.Format("/ImageStreamGetById?id={0}&width={1}&height={2}", innerValue, imageSize, imageSize);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
