/*
 * Toggles the bound instruction's selection when the checkbox is tapped, broadcasts the new state,
 * then saves or removes the instruction in the database for the current language and swaps the
 * check image.
 */
using RalroRex.LocalStorage;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Cells.Instructions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckboxCell : ViewCell
	{
		private bool _IsBusy;

		public CheckboxCell()
		{
			InitializeComponent();
		}

		private async void Checkbox_Click(object sender, EventArgs args)
		{
			// Taps that arrive while a toggle is in progress, including the 500 ms pause below,
			// are ignored, so quick repeated taps cannot flip the state twice.
			if (!_IsBusy)
			{
				_IsBusy = true;
				Models.Instructions.InstructionCellModel bindingContext = (Models.Instructions.InstructionCellModel)base.BindingContext;
				bindingContext.IsSelected = !bindingContext.IsSelected;
				MessagingCenter.Send<ViewCell, bool>(this, "CheckboxClick", bindingContext.IsSelected);
				if (bindingContext.IsSelected)
				{
					await App.Database.SaveInstruction(bindingContext.Instruction.SitecoreId,
						PersistanceManager.GetLanguageName());
					CheckImage.Source = "fullcheck.png";
				}
				else
				{
					await App.Database.RemoveInstruction(bindingContext.Instruction.SitecoreId,
						PersistanceManager.GetLanguageName());
					CheckImage.Source = "emptycheck.png";
				}
				await Task.Delay(500);
				_IsBusy = false;
			}
		}
	}
}
