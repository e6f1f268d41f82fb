// Stand-in for the FFImageLoading library: the interface of a transformation applied to a loaded image.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
