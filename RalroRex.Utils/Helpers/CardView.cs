using Xamarin.Forms;

namespace RalroRex.Utils.Helpers
{
    /// <summary>
    /// A flat card around a list cell's content.
    /// </summary>
    public class CardView : Frame
    {
        public CardView()
        {
            HasShadow = false;
        }
    }
}
