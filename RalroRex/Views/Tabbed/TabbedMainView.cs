/*
 * Builds the app's Android bottom-tab shell with Home, Instructions, Guidelines, Lawyers and
 * Settings tabs plus an Alert toolbar button. If the device is online at construction, a
 * status-bar spinner starts and keeps running until FinishToDownload has been called with each of
 * the names Home, Instructions, Guidelines and Lawyers. Analytics and crash reporting start in the
 * background, and a crash from the previous session is re-sent with the stored user, country and
 * language.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using System.Collections.Generic;
using RalroRex.Views.Home;
using RalroRex.Views.Instructions;
using RalroRex.Views.Guidelines;
using RalroRex.Models.Connexion;
using RalroRex.Utils.Interfaces;
using RalroRex.LocalStorage;
using RalroRex.Views.Lawyers;
using RalroRex.Views.Settings;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace RalroRex.Views.Tabbed
{
	internal class TabbedMainView : Xamarin.Forms.TabbedPage
	{
		/// <summary>
		/// The four load flags only ever go from false to true; _IsDownloading marks that the
		/// spinner was started, so StopSpinner is only called after RunSpinner.
		/// </summary>
		bool _LoadHomeFinish = false,
			  _LoadInstructionFinish = false,
			  _LoadGuidelinesFinish = false,
			  _LoadLawyersFinish = false,
			  _IsDownloading = false;

		public TabbedMainView(bool settingsRestart = false)
		{ 
			On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom);
			On<Android>().SetIsSwipePagingEnabled(false);
			On<Android>().SetElevation(0.5f);

			var alertButton = new ToolbarItem
			{
				Text = "Alert",
				Icon = "alertIcon.png",
				Command = new Command(AlertNav_Click)
			};

			ToolbarItems.Add(alertButton);

			Children.Add(new NavigationPage(new HomeView()) { Title = "Home", Icon = "Home.png" });
			Children.Add(new NavigationPage(new InstructionsListView()) { Title = "Instructions", Icon = "Instructions.png" });
			Children.Add(new NavigationPage(new GuidelineListView()) { Title = "Guidelines", Icon = "Guidelines.png" });
			Children.Add(new LawyerListView() { Title = "Lawyers", Icon = "Lawyers.png" });
			NavigationPage settingsView = new NavigationPage(new SettingsView()) { Title = "Settings", Icon = "settingsTab.png" };
			Children.Add(settingsView);

			// After a settings-triggered restart the app reopens on the Settings tab instead of
			// Home.
			if (settingsRestart)
			{
				SelectedItem = settingsView;
			}

			if (new ConnexionInspector().IsConnectedToInternet())
			{
				DependencyService.Get<IStatusBarSpinner>().RunSpinner();
				_IsDownloading = true;
			}

			StartAnalytics();
		}

		/// <summary>
		/// Runs as async void from the constructor without being awaited, so any failure in the
		/// AppCenter or Firebase calls lands in the empty catch.
		/// </summary>
		private async void StartAnalytics()
		{
			try
			{
				DependencyService.Get<IFirebaseAnalytics>().StartAnalytics();
				await Analytics.SetEnabledAsync(true);
				await Crashes.SetEnabledAsync(true);
				bool hasCrashedInLastSession = await Crashes.HasCrashedInLastSessionAsync();
				if (hasCrashedInLastSession)
				{
					ErrorReport report = await Crashes.GetLastSessionCrashReportAsync();
					var properties = new Dictionary<string, string>
					{
						{ "User", PersistanceManager.GetUser() },
						{ "Country", PersistanceManager.GetCountryName() },
						{ "Language", PersistanceManager.GetLanguageName() }
					};
					Crashes.TrackError(report.Exception, properties);
				}
			}
			catch
			{
				// Apparently AppCenter might not always work !
			}
		}

		public void GoToPage(int index)
		{
			CurrentPage = Children[index];
		}

		/// <summary>
		/// Unknown names set no flag. For example, after Home, Instructions and Guidelines are
		/// reported, only the Lawyers call stops the spinner, and any later call repeats
		/// StopSpinner.
		/// </summary>
		public void FinishToDownload(string nameOfPage)
		{
			switch(nameOfPage)
			{
				case "Home":
					_LoadHomeFinish = true;
					break;
				case "Instructions":
					_LoadInstructionFinish = true;
					break;
				case "Guidelines":
					_LoadGuidelinesFinish = true;
					break;
				case "Lawyers":
					_LoadLawyersFinish = true;
					break;
			}

			if (_IsDownloading && _LoadHomeFinish && _LoadInstructionFinish && _LoadGuidelinesFinish && _LoadLawyersFinish)
			{
				DependencyService.Get<IStatusBarSpinner>().StopSpinner();
			}
		}

		void AlertNav_Click()
		{
			// The cast relies on the Home NavigationPage being the first child, so reordering the
			// tabs breaks it.
			NavigationPage homeNav = (NavigationPage)Children[0];
			if (CurrentPage != homeNav)
			{
				CurrentPage = Children[0];
			}

			if (homeNav.CurrentPage is HomeView homeView)
			{
				// Called without awaiting, with a null sender and null arguments.
				homeView.BigAlertClickAsync(null, null);
			}
		}
	}
}
