/*
 * Shows a list of countries and tells the rest of the app which one the user picked, together with
 * that country's settings. The constructor records the calling mode, picks which navigation bar to
 * show and starts loading the list. Loading needs an internet connection and first re-checks the
 * login session with the stored user and password. A tap fetches the settings for the chosen
 * country and sends the country and settings together through MessagingCenter. The message name
 * depends on the mode, and only the non-settings mode closes the page afterwards.
 */
using System;
using RalroRex.LocalStorage;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Services.Sitecore.Models;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Services.Sitecore.Settings.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CountrySettingsModel = RalroRex.Services.Sitecore.Settings.Models.CountrySettingsModel;
using RalroRex.Models.Settings;

namespace RalroRex.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CountrySelectorView : ContentPage
    {

        /// <summary>
        /// Fixed in the constructor; it decides which message a tap sends and whether the page
        /// closes after it.
        /// </summary>
        bool IsFromSettings;

        public CountrySelectorView(bool isFromSettings, bool showSubNavigation = true)
        {
            InitializeComponent();
            IsFromSettings = isFromSettings;
            if (showSubNavigation)
            {
                // With sub navigation on, the platform navigation bar is hidden; otherwise that
                // bar stays and the in-page SubNavigation is hidden instead.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                SubNavigation.IsVisible = false;
            }

            // LoadList is async void, so the constructor returns before the list is filled, and
            // exceptions thrown inside it are not caught here.
            LoadList();
        }

        private async void LoadList()
        {
            var connexionInspector = new ConnexionInspector();
            if (connexionInspector.IsConnectedToInternet())
            {
                // Awaited first, so the country list is only requested once the session check has
                // finished.
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());

                MyListView.ItemsSource = await new Countries().GetCountryList();
            }
            else
            {
                // When offline the list stays empty, and nothing here loads it again later.
                await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "Ok");
            }
        }
        void NavigationBar_Click(Object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        async void Country_Click(object sender, ItemTappedEventArgs arg)
        {
            try
            {
                var connexionInspector = new ConnexionInspector();
                if (connexionInspector.IsConnectedToInternet())
                {
                    // A null item ends the handler before any alert, fetch or message.
                    if (arg.Item == null) return;
                    var countrySettings = new CountrySettings();
                    CountryModel country = (CountryModel)arg.Item;
                    bool proceed = true;
                    // Exact text match: only a row named "Other" gets the warning, and choosing
                    // Cancel leaves proceed false.
                    if (country.CountryName == "Other")
                    {
                        proceed = await DisplayAlert("Attention", "Please be aware that for the jurisdictions that are not mentioned in the drop-down menu (mainly jurisdictions we are not represented in), we can only provide more general information on Dawn Raids. You can use this information in such other jurisdiction, but we cannot guarantee that it applies. Also, some functionalities, e.g. the 'alert'-button to contact TALDAREN in the event of a dawn raid, are disabled.", "Accept", "Cancel");
                    }
                    if (proceed)
                    {
                        CountrySettingsModel settings = await countrySettings.GetCountrySettings(country.SitecoreId);
                        ContryForSettingsModel countryForSettingsModel = new ContryForSettingsModel() { Country = country, Settings = settings };
                        if (!IsFromSettings)
                        {
                            // Listeners subscribed to "CountryChange" get the bundle before the
                            // page is popped.
                            MessagingCenter.Send(this, "CountryChange", countryForSettingsModel);
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            // The settings mode sends a different message name and leaves this
                            // page open.
                            MessagingCenter.Send(this, "CountryChangeForSettings", countryForSettingsModel);
                        }
                    }
                    else
                    {
                        // A declined "Other" choice clears the highlighted row, so nothing stays
                        // selected.
                        MyListView.SelectedItem = null;
                    }
                }
                else
                {
                    await DisplayAlert("Error", connexionInspector.NoConnectionMessage, "OK");
                }

            }
            catch (Exception)
            {
                // Any failure while fetching settings clears the selection and tells the user, as a
                // lost connection does.
                MyListView.SelectedItem = null;
                await DisplayAlert("Error", new ConnexionInspector().NoConnectionMessage, "OK");
            }
        }
    }
}
