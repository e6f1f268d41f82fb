// Stand-in for the FFImageLoading.Transformations library: crops an image to a circle.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
