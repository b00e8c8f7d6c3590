/*
 * Toggles the bound instruction's selection when the checkbox is tapped, broadcasts the new state,
 * and saves or removes that instruction in the local database for the current language before
 * swapping the check image; the email button composes a message from the instruction's first
 * button settings.
 */
using System;
using System.Threading.Tasks;

using RalroRex.LocalStorage;
using RalroRex.Models.Email;
using RalroRex.Models.Instructions;
using RalroRex.Services.Sitecore.Instructions.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;		
		
namespace RalroRex.Cells.Instructions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckboxCellButtons : ViewCell
    {
        /// <summary>
        /// Ignores taps while a toggle is still saving and for half a second afterwards.
        /// </summary>
        bool _IsBusy;

		public CheckboxCellButtons ()
		{
			InitializeComponent ();
		}
			
		async void Checkbox_Click(object sender, EventArgs args)
        {
            if (!_IsBusy)
            {
                _IsBusy = true;
                var instructionCell = (InstructionCellModel)BindingContext;
                // Flipped before sending, so subscribers receive the new value.
                instructionCell.IsSelected = !instructionCell.IsSelected;
                MessagingCenter.Send<ViewCell, bool>(this, "CheckboxClick", instructionCell.IsSelected);

                if (instructionCell.IsSelected)
                {
					await App.Database.SaveInstruction(instructionCell.Instruction.SitecoreId, PersistanceManager.GetLanguageName());
					CheckImage.Source = "fullcheck.png";
                }
                else
                {
					await App.Database.RemoveInstruction(instructionCell.Instruction.SitecoreId, PersistanceManager.GetLanguageName());
					CheckImage.Source = "emptycheck.png"; 
                }

				// Keeps the busy flag set briefly after saving, so quick repeat taps are dropped.
				await Task.Delay(500);
                _IsBusy = false;
            }
        }
        
		void GenericEmail_Click(object sender, EventArgs args)
        {
            // Requires the Buttons list to hold at least one entry.
            var ctaModel = ((InstructionCellModel)BindingContext).Instruction.Buttons[0];
			var emailGenerator = new EmailGenerator();
            emailGenerator.SendSpecificEmail(ctaModel.DefaultToEmail, "", ctaModel.EmailTemplate);
        }
	}
}
