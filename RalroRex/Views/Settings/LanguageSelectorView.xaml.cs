/*
 * Lets the user pick the app language from the languages a country's settings offer, then rebuilds
 * the main UI in that language. On construction it checks connectivity, refreshes the session,
 * fetches the stored country's language list and fills a picker with each culture's English name,
 * preselecting the stored language; when offline it shows an alert and pops the page. Changing the
 * picker or tapping the bar saves a different language only while online, swaps the main page and
 * pops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RalroRex.LocalStorage;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Services.Sitecore.Settings.Models;
using RalroRex.Utils.Helpers;
using RalroRex.Views.Tabbed;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalroRex.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelectorView : ContentPage
    {
        /// <summary>
        /// Kept in picker order so the picker's selected index maps straight back to a model; stays
        /// null until LoadContent has filled it.
        /// </summary>
        List<LanguageModel> ListOfLanguages;
        public LanguageSelectorView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // LoadContent is async void, so the constructor returns before the picker is filled.
            LoadContent();
        }

        async void LoadContent()
        {
            ConnexionInspector connexion = new ConnexionInspector();
            if (connexion.IsConnectedToInternet())
            {
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());
                CountrySettingsModel countryObj = await new CountrySettings().GetCountrySettings(PersistanceManager.GetCountryId());
                List<string> items = new List<string>();
                int index = 0;
                var selectedLanguage = PersistanceManager.GetLanguageName();
                ListOfLanguages = countryObj.LanguagesList;
                for (int i = 0; i < ListOfLanguages.Count; i++)
                {
                    var englishName = CultureInfo.GetCultureInfo(ListOfLanguages[i].LanguageName).EnglishName;
                    items.Add(englishName);
                    // Names are compared in English form, e.g. "fr-FR" gives "French (France)"; if
                    // no entry matches, index stays 0 and the first language is preselected.
                    if (englishName == CultureInfo.GetCultureInfo(selectedLanguage).EnglishName)
                    {
                        index = i;
                    }
                }
                LanguagePicker.ItemsSource = items;
                LanguagePicker.SelectedIndex = index;
                LoadingIndicator.IsVisible = false;
                LanguagePicker.IsVisible = true;
                await LanguagePicker.FadeTo(1, 300);
            }
            else
            {
                await DisplayAlert("Error", connexion.NoConnectionMessage, "Ok");
                await Navigation.PopAsync();
            }

        }

        private void Language_change(object sender, EventArgs e)
        {
            // Picker changes reuse the click handler; the event args are not used there.
            NavigationBar_Click(sender, null);
        }

        private async void NavigationBar_Click(object sender, EventArgs e)
        {
            try
            {
                ConnexionInspector connexion = new ConnexionInspector();
                // Language selection changes application wide 
                if (ListOfLanguages[LanguagePicker.SelectedIndex].LanguageName != PersistanceManager.GetLanguageName())
                {
                    if (connexion.IsConnectedToInternet())
                    {
                        PersistanceManager.SetLanguage(ListOfLanguages[LanguagePicker.SelectedIndex].LanguageName, ListOfLanguages[LanguagePicker.SelectedIndex].SitecoreId);
                        // Replacing MainPage rebuilds the whole navigation stack, so pages are
                        // recreated after the new language is stored.
                        Application.Current.MainPage = new MainNavigationPage(new TabbedMainView(true));
                    }
                    else
                    {
                        await DisplayAlert("Error", connexion.NoConnectionMessage, "Ok");
                    }

                }
                // The page closes whether the language changed, stayed the same or could not be
                // saved offline.
                await Navigation.PopAsync();
            }
            catch
            {
                // Any failure, such as an index of -1 or a list not loaded yet, just closes the
                // page.
                await Navigation.PopAsync();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the platform's default back handling in place.
            return false;
        }
    }
}
