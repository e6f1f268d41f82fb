// Stand-in for the maker's client framework: a reference to an image the commerce service serves.
using System;
using System.ComponentModel.DataAnnotations.Schema;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    public class ImageView
    {
        private string streamUrl;

        public ImageView()
        {
        }

        public ImageView(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public ImageSize ImgSize { get; set; }

        /// <summary>
        /// The address the image can be loaded from. When the service gave none, it is the
        /// service's image stream for this id, at ImgSize (0 lets the service pick the size).
        /// </summary>
        [NotMapped]
        public string StreamURL
        {
            get
            {
                if (!string.IsNullOrEmpty(streamUrl) || string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(ConfigStatic.Url))
                {
                    return streamUrl;
                }

                return string.Format("{0}/ImageStreamGetById?id={1}&width={2}&height={3}",
                    ConfigStatic.Url, Uri.EscapeDataString(Id), ImgSize?.Width ?? 0, ImgSize?.Height ?? 0);
            }
            set => streamUrl = value;
        }

        /// <summary>
        /// Only an address the service gave is sent back to it.
        /// </summary>
        public bool ShouldSerializeStreamURL()
        {
            return !string.IsNullOrEmpty(streamUrl);
        }
    }
}
