// Stand-in for the maker's client framework: the size an image is asked for in.
using Newtonsoft.Json;

namespace MelriVik.Omni.Domain.DataModel.Base.Retail
{
    public class ImageSize
    {
        public ImageSize()
        {
        }

        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Local database key only; not part of the service's data.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }

        public int Width { get; set; }
        public int Height { get; set; }
    }
}
