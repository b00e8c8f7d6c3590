using Xamarin.Forms;

namespace RalroRex
{
    /// <summary>
    /// The navigation page around the main tabs.
    /// </summary>
    public class MainNavigationPage : NavigationPage
    {
        public MainNavigationPage(Page root) : base(root)
        {
            BarTextColor = Color.FromHex("#13294A");
        }
    }
}
