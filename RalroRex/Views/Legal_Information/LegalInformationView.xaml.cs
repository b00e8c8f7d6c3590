/*
 * Displays legal text with its title shown either in an in-page sub-navigation bar, with the
 * system navigation bar hidden, or as the ordinary page title.
 */
using RalroRex.Utils.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Legal_Information
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LegalInformationView : ContentPage
	{
		public LegalInformationView(string pageTitle, string content, bool showSubNavigation)
		{
			InitializeComponent();

			if (showSubNavigation)
			{
				// The system bar is hidden so that only the sub-navigation bar shows the title.
				NavigationPage.SetHasNavigationBar(this, false);
				SubNavigation.IsVisible = true;
				SubNavigationTitle.Text = pageTitle;
			}
			else
			{
				SubNavigation.IsVisible = false;
				Title = pageTitle;
			}
			LegalContent.Text = content;
		}

		void NavigationBar_Click(object sender, System.EventArgs e)
		{
			// Returns to the previous page on the navigation stack.
			Navigation.PopAsync();
		}
	}
}
