// Stand-in for FFImageLoading.Transformations: the circle crop the lawyer cells name.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
