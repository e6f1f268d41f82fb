// Stand-in for the FFImageLoading.Forms library: turns the text of an image source into an ImageSource.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// "resource://NAME" names an embedded resource, an http or https address a web image, and
    /// anything else a file.
    /// </summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            string text = value.Trim();
            if (text.StartsWith("resource://", StringComparison.OrdinalIgnoreCase))
            {
                return new EmbeddedResourceImageSource(new Uri(text));
            }

            if (Uri.TryCreate(text, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return new UriImageSource { Uri = uri };
            }

            return new FileImageSource { File = text };
        }
    }
}
