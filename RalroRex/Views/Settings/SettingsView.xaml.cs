/*
 * Shows the settings page, whose view model is built with the page's navigation and sends
 * "ShowAlert" messages carrying an integer alert code. Each known code opens a dialog: confirming
 * log out or checklist reset calls back into the view model, while the no-connection code only
 * shows an error. Other codes show nothing.
 */
using System;
using RalroRex.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        /// <summary>
        /// Compared with the integer in each ShowAlert message.
        /// </summary>
        private const int _LOGOUTALERT = 0;
        private const int _CLEANDATAALERT = 1;
        private const int _NOCONNECTION = 2;
        public SettingsView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, "");

            // Must be set before subscribing, since the subscription filters on this exact view
            // model instance.
            this.BindingContext = new SettingsViewModel(Navigation);
            // Only this page's own view model is answered, not those of settings pages that a
            // rebuild of the tabs left behind.
            MessagingCenter.Subscribe<SettingsViewModel, int>(this, "ShowAlert", ShowAlert, (SettingsViewModel)BindingContext);

        }

        /// <summary>
        /// Cancel leaves everything unchanged; the view model acts only after the user confirms.
        /// </summary>
        public async void ShowAlert(SettingsViewModel sender, int numAlert)
        {
            var viewModel = (SettingsViewModel)BindingContext;

            if (numAlert == _LOGOUTALERT)
            {
                bool resultAlert = await DisplayAlert("Log out", "Are you sure you wish to completely log out of the application?", "Continue", "Cancel");

                if (resultAlert)
                {
                    viewModel.LogOut();
                }
            }
            else if (numAlert == _CLEANDATAALERT)
            {
                bool resultAlert = await DisplayAlert("Reset checklist items", "All checklist items and progress will be reset", "Reset", "Cancel");

                if (resultAlert)
                {
                    viewModel.ResetChecklist();
                }
            }else if (numAlert == _NOCONNECTION)
            {
                // The error text comes from the inspector rather than being written here.
                Models.Connexion.ConnexionInspector connection = new Models.Connexion.ConnexionInspector();
                await DisplayAlert("Error", connection.NoConnectionMessage, "OK");
            }
        }
    }
}
