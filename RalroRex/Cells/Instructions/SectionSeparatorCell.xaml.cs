/*
 * A ViewCell with no code-behind logic; InitializeComponent builds its view tree from the paired
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Cells.Instructions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionSeparatorCell : ViewCell
    {
        public SectionSeparatorCell()
        {
            InitializeComponent();
        }
    }
}
