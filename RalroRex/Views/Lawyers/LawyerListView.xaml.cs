/*
 * Shows the lawyer list page and, when its view model reports that loading has finished, tells the
 * parent tabbed page that the lawyer download is done.
 */
using System;
using Xamarin.Forms;
using RalroRex.ViewModels.Lawyers;
using RalroRex.Views.Tabbed;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Lawyers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LawyerListView : ContentPage
	{
		public LawyerListView()
		{
			InitializeComponent();

			// Subscribing before the view model is created means a message sent while it is being
			// constructed still arrives here; the parent must be a TabbedMainView, or the cast
			// throws.
			MessagingCenter.Subscribe<LawyerListViewModel>(this, "FinishToLoad", (sender) =>
			{
				((TabbedMainView)Parent).FinishToDownload("Lawyers");
			});

			BindingContext = new LawyerListViewModel();
		}
	}
}
