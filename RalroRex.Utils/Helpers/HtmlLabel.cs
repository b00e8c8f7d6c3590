using Xamarin.Forms;

namespace RalroRex.Utils.Helpers
{
    /// <summary>
    /// A label whose Text is HTML markup.
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
