// Stand-in for the maker's client framework: the service call for an image reference.
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Base;

namespace MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup
{
    public class ImageRepository : BaseRepository
    {
        /// <summary>
        /// id is an image id or an item id (the item's default image).
        /// </summary>
        public ImageView ImageGetById(string id, ImageSize imageSize)
        {
            return PostData<ImageView>(new { id, imageSize }, "ImageGetById");
        }
    }
}
