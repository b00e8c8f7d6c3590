/*
 * Displays the constructor's text in a label loaded from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Cells.Guidelines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImportantNoticeCell : ContentView
    {
        public ImportantNoticeCell (string ContentText)
		{
			InitializeComponent ();
            // Must follow InitializeComponent, which creates ContentLabel.
            ContentLabel.Text = ContentText;
		}
	}
}
