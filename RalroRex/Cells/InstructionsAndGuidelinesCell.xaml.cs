using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionsAndGuidelinesCell : ViewCell
    {
        /// <summary>
        /// The bound item is a role or a guideline section, online model or cached row alike: it
        /// must expose Title and Image.
        /// </summary>
        public InstructionsAndGuidelinesCell()
        {
            InitializeComponent();
        }
    }
}
