// Stand-in for the maker's client framework: image references.
using System.Threading.Tasks;
using MelriVik.Omni.Domain.DataModel.Base.Retail;
using MelriVik.Omni.Infrastructure.Data.Omniservice.Loyalty.Setup;

namespace MelriVik.Omni.Domain.Services.Base.Image
{
    public class ImageService
    {
        private readonly ImageRepository repository;

        public ImageService(ImageRepository repository)
        {
            this.repository = repository;
        }

        public Task<ImageView> ImageGetByIdAsync(string id, ImageSize size)
        {
            return Task.Run(() => repository.ImageGetById(id, size));
        }
    }
}
