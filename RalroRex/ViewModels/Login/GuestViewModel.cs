/*
 * Drives the screen where the user picks a country, a language and a phone number before entering
 * the app. A country chosen on CountrySelectorView arrives by MessagingCenter and fills the
 * language picker. AccessAsGuest then checks the choice and the connection, stores a guest login
 * unless an account has just signed in, saves the settings through PersistanceManager and replaces
 * the main page with the tabs. Problems are reported by messages that the view shows as alerts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using RalroRex.LocalStorage;
using RalroRex.Models.Connexion;
using RalroRex.Models.Settings;
using RalroRex.Services.Sitecore;
using RalroRex.ViewModels.Base;
using RalroRex.Views.Settings;
using RalroRex.Views.Tabbed;
using Xamarin.Forms;

namespace RalroRex.ViewModels.Login
{
    /// <summary>
    /// Country, language and phone chosen before the tabs open, for a guest or, with isSettings,
    /// for an account that has just signed in.
    /// </summary>
    public class GuestViewModel : MVVMBase
    {
        private INavigation _Navigation;
        private bool _IsSettings;
        /// <summary>
        /// This stays null until a country arrives through CountryChange. It holds both the country
        /// and its settings, including the language list.
        /// </summary>
        private ContryForSettingsModel _SelectedCountry;

        private string _CountryText = "Choose your country";
        private List<string> _Languages = new List<string>();
        private bool _IsLanguagePickerEnabled;

        public string CountryText
        {
            get { return _CountryText; }
            set
            {
                _CountryText = value;
                OnPropertyChanged("CountryText");
            }
        }

        /// <summary>
        /// English names of the chosen country's languages, in the country's order.
        /// </summary>
        public List<string> Languages
        {
            get { return _Languages; }
            set
            {
                _Languages = value;
                OnPropertyChanged("Languages");
            }
        }

        public bool IsLanguagePickerEnabled
        {
            get { return _IsLanguagePickerEnabled; }
            set
            {
                _IsLanguagePickerEnabled = value;
                OnPropertyChanged("IsLanguagePickerEnabled");
            }
        }

        /// <summary>
        /// Index into Languages; -1 while no language is chosen.
        /// </summary>
        public int LanguageIndex { get; set; } = -1;
        public string PhoneCode { get; set; }
        public string PhoneNumber { get; set; }

        public ICommand SelectCountry_Click { get; private set; }
        public ICommand AccessAsGuest_Click { get; private set; }

        public GuestViewModel(INavigation navigation, bool isSettings)
        {
            _Navigation = navigation;
            _IsSettings = isSettings;

            SelectCountry_Click = new Command(SelectCountry);
            AccessAsGuest_Click = new Command(AccessAsGuest);

            // The selector page sends the chosen country under "CountryChange", and this handler
            // is the only place that sets _SelectedCountry.
            MessagingCenter.Subscribe<CountrySelectorView, ContryForSettingsModel>(this, "CountryChange", CountryChange);
        }

        private void SelectCountry()
        {
            _Navigation.PushAsync(new CountrySelectorView(false, false));
        }

        private void CountryChange(CountrySelectorView sender, ContryForSettingsModel country)
        {
            _SelectedCountry = country;
            CountryText = country.Country.CountryName;
            // The index is reset before the new list replaces the old one, so an index from the
            // previous country can't pick a language of this one.
            LanguageIndex = -1;
            // Each culture name becomes its English name; for example, "fr-FR" gives "French
            // (France)". A name that isn't a known culture throws CultureNotFoundException. The
            // list keeps LanguagesList's order, so an index into it is also an index into
            // LanguagesList.
            Languages = country.Settings.LanguagesList.Select(l => CultureInfo.GetCultureInfo(l.LanguageName).EnglishName).ToList();
            IsLanguagePickerEnabled = true;
        }

        private void AccessAsGuest()
        {
            // Both a country and a language must be chosen. Otherwise the view is asked to show an
            // error popup and nothing is saved.
            if (_SelectedCountry == null || LanguageIndex < 0)
            {
                MessagingCenter.Send(this, "ShowPopupError");
                return;
            }

            if (!new ConnexionInspector().IsConnectedToInternet())
            {
                MessagingCenter.Send(this, "NoConnectionAlert");
                return;
            }

            // An account that has just signed in keeps its own stored login.
            if (!_IsSettings)
            {
                // A guest is stored with the fixed name and key from Constants.
                PersistanceManager.SetLogin(Constants._AnName, Constants._AnKey);
            }

            var settings = _SelectedCountry.Settings;
            // LanguageIndex can be used here because Languages was built from this list in the
            // same order.
            var language = settings.LanguagesList[LanguageIndex];
            PersistanceManager.SetSettings(_SelectedCountry.Country.CountryName, settings.CountryDisplayName, _SelectedCountry.Country.SitecoreId,
                language.LanguageName, language.SitecoreId, PhoneCode, PhoneNumber, settings.CountryDefaultEmailTo, settings.CountryDefaultPhone);

            // Replacing the main page drops the whole navigation stack, so the user can't go back
            // to these choices.
            Application.Current.MainPage = new MainNavigationPage(new TabbedMainView(false));
        }
    }
}
