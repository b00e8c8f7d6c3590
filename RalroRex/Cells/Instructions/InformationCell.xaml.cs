/*
 * A Xamarin.Forms ViewCell whose whole layout comes from its XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Cells.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationCell : ViewCell
    {
        public InformationCell()
        {
            InitializeComponent();
        }
    }
}
