/*
 * Backs the settings screen: the constructor reads the stored language, phone and country into
 * bindable properties, binds each button command to a handler and sets guest or account mode from
 * the stored user. Handlers that need the network first call CheckConnexion, which sends a
 * "ShowAlert" message when offline and returns false. The reset and log-out commands only send a
 * "ShowAlert" message; the actual work is in the public ResetChecklist and LogOut, which no
 * command here calls. A country change arrives by MessagingCenter, rewrites the stored settings
 * and rebuilds the main page, while a phone change only refreshes Phone.
 */
using RalroRex.Models.Connexion;
using RalroRex.Models.Email;
using RalroRex.Models.Settings;
using RalroRex.ViewModels.Base;
using RalroRex.Views.Legal_Information;
using RalroRex.Views.Login;
using RalroRex.Views.Settings;
using RalroRex.Views.WebViewer;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using RalroRex.LocalStorage;
using Plugin.Connectivity;
using Xamarin.Forms;
using RalroRex.Services.Sitecore;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.Utils.Helpers;
using RalroRex.Services.Sitecore.Settings.Models;
using RalroRex.Utils.Interfaces;
using RalroRex.Services.Sitecore.Login;

namespace RalroRex.ViewModels.Settings
{
    public class SettingsViewModel : MVVMBase
    {
        #region Private properties
        /// <summary>
        /// Navigation of the hosting page; every push goes through it, and CountryChange checks its
        /// stack to decide whether a message is meant for this instance.
        /// </summary>
        private INavigation _Navigation;

        /// <summary>
        /// Backing members for the three bound properties below; only the public setters raise
        /// OnPropertyChanged, so writing these directly would not refresh the view.
        /// </summary>
        private string _Phone { get; set; }
        private string _Language { get; set; }
        private string _Country { get; set; }

        #endregion

        #region Public properties
        public string Phone
        {
            get
            {
                return this._Phone;
            }
            set
            {
                this._Phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Language
        {
            get
            {
                return this._Language;
            }
            set
            {
                this._Language = value;
                OnPropertyChanged("Language");
            }
        }

        public string Country
        {
            get
            {
                return this._Country;
            }
            set
            {
                this._Country = value;
                OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Set only in the constructor, and their setters raise no change notification, so the view
        /// sees the values present when it binds.
        /// </summary>
        public string LoggedInformationText { get; set; }
        public string AccountUserName { get; set; }
        public bool IsAccountSettings { get; set; }
        public bool IsAnonymousSettings { get; set; }
        #endregion

        #region ICommands
        /// <summary>
        /// Each command is created once in the constructor and cannot be replaced from outside
        /// because the setters are private.
        /// </summary>
        public ICommand SelectCountry_Click { get; private set; }
        public ICommand SelectLanguage_Click { get; private set; }
        public ICommand ChangePhone_Click { get; private set; }
        public ICommand ResetChecklist_Click { get; private set; }
        public ICommand ManageYourAccount_Click { get; private set; }
        public ICommand ContactSupport_Click { get; private set; }
        public ICommand TermsAndConditions_Click { get; private set; }
        public ICommand PrivacyPolicy_Click { get; private set; }
        public ICommand LogIn_Click { get; private set; }
        public ICommand LogOut_Click {get; private set;}
        #endregion

        public SettingsViewModel(INavigation navigation)
        {
            this._Navigation = navigation;

            SelectCountry_Click = new Command(SelectCountry);
            ChangePhone_Click = new Command(ChangePhone);
            ManageYourAccount_Click = new Command(ManageYourAccount);
            SelectLanguage_Click = new Command(SelectLanguage);
            // Reset and log-out commands only ask for a confirmation alert; nothing is cleared
            // until ResetChecklist or LogOut is called.
            ResetChecklist_Click = new Command(ShowResetChecklistAlert);
            ContactSupport_Click = new Command(ContactSupport);
            TermsAndConditions_Click = new Command(TermsAndConditions);
            PrivacyPolicy_Click = new Command(PrivacyPolicy);
            LogOut_Click = new Command(ShowLogOutAlert);
            LogIn_Click = new Command(LogIn);

            // The stored language name is used as a culture name and shown by its English name,
            // e.g. "fr-FR" shows as "French (France)"; GetCultureInfo throws
            // CultureNotFoundException for a name that is not a known culture.
            Language = CultureInfo.GetCultureInfo(PersistanceManager.GetLanguageName()).EnglishName;
            // Prefix and number are joined with no separator, e.g. "+44" and "7700900123" give
            // "+447700900123"; PhoneChange rebuilds it the same way.
            Phone = PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber();
            Country = PersistanceManager.GetCountryName();

            // Subscriptions are made in the constructor with no matching Unsubscribe here, so the
            // settings of tabs that were rebuilt still listen; CountryChange answers only its own
            // country page.
            MessagingCenter.Subscribe<CountrySelectorView, ContryForSettingsModel>(this, "CountryChangeForSettings", CountryChange);
            MessagingCenter.Subscribe<PhoneChangeView>(this, "PhoneChange", PhoneChange);

            // The guest account's user name marks guest mode; any other stored user is treated
            // as a signed-in account.
            if (PersistanceManager.GetUser() != Constants._AnName)
            {
                this.IsAccountSettings = true;
                this.IsAnonymousSettings = false;
                this.LoggedInformationText = "You are log in as " + PersistanceManager.GetUser();
                this.AccountUserName = PersistanceManager.GetName();
            }
            else
            {
                this.IsAccountSettings = false;
                this.IsAnonymousSettings = true;
                this.AccountUserName = "Guest";
                this.LoggedInformationText = "You are log in as a guest";
            }
        }

        #region ICommandsFunctions
        /// <summary>
        /// Clears the cached lawyer list, stores the new country with its first listed language,
        /// keeps the current phone, then replaces the whole main page so every tab is rebuilt for
        /// the new country.
        /// </summary>
        private async void CountryChange(CountrySelectorView sender, ContryForSettingsModel arg)
        {
            if (!_Navigation.NavigationStack.Contains(sender)) return;

            await App.Database.CleanLawyerList();

            string number = PersistanceManager.GetPhoneNumber();
            string prefix = PersistanceManager.GetPhonePrefix();

            // LanguagesList[0] becomes the stored language, so the incoming settings must list at
            // least one language or this throws; the phone prefix and number are read back and
            // written unchanged.
            PersistanceManager.SetSettings(arg.Country.CountryName, arg.Settings.CountryDisplayName, arg.Country.SitecoreId, arg.Settings.LanguagesList[0].LanguageName, arg.Settings.LanguagesList[0].SitecoreId, prefix, number, arg.Settings.CountryDefaultEmailTo, arg.Settings.CountryDefaultPhone);
            
            // Replacing MainPage drops the current navigation stack, including this settings page.
            Application.Current.MainPage = new MainNavigationPage(new Views.Tabbed.TabbedMainView(true));
        }

        /// <summary>
        /// The message carries no data, so the new phone is read back from storage.
        /// </summary>
        private void PhoneChange(PhoneChangeView sender)
        {
            this.Phone = PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber();
        }

        /// <summary>
        /// When offline, CheckConnexion has already raised the alert and nothing is pushed;
        /// SelectLanguage follows the same rule.
        /// </summary>
        private void SelectCountry()
        {
            if (CheckConnexion())
            {
                _Navigation.PushAsync(new CountrySelectorView(true, true));
            }
        }

        private void SelectLanguage()
        {
            if (CheckConnexion())
            {
                _Navigation.PushAsync(new LanguageSelectorView());
            }
        }

        /// <summary>
        /// Phone change needs no connection, so no check is made.
        /// </summary>
        private void ChangePhone()
        {
            _Navigation.PushAsync(new PhoneChangeView());
        }

        private void ShowResetChecklistAlert()
        {
            MessagingCenter.Send(this, "ShowAlert", (int)MessageType.ResetChecklist);
        }

        /// <summary>
        /// Clears the stored instructions for the current language only, then sends "UpdateList"
        /// from this view model once the clean has finished.
        /// </summary>
        public async void ResetChecklist()
        {
            await App.Database.CleanInstructionList(PersistanceManager.GetLanguageName());

            MessagingCenter.Send(this, "UpdateList");
        }

        private void ContactSupport()
        {
            EmailGenerator emailGenerator = new EmailGenerator();
            emailGenerator.SendSupportEmail();
        }

        /// <summary>
        /// The account URL comes from OtherSettings and opens in the in-app web viewer, only when
        /// online.
        /// </summary>
        private async void ManageYourAccount()
        {
            if (CheckConnexion())
            {
                OtherSettings otherSettings = new OtherSettings();
                string url = otherSettings.GetManageYourAccount();
                await this._Navigation.PushAsync(new WebViewerView("Manage your Account", url, true, true));
            }
        }

        /// <summary>
        /// Both legal pages run the same steps in order: connection check, session check, fetch in
        /// the stored language, then push the title and content.
        /// </summary>
        private async void TermsAndConditions()
        {
            if (CheckConnexion())
            {
                // Check if token session is valid and get new one if not
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());

                var termsAndConditions = await new LegalInformation().GetTermsAndConditions(PersistanceManager.GetLanguageName());
                await _Navigation.PushAsync(new LegalInformationView(termsAndConditions.Title, termsAndConditions.Content, true));
            }
        }

        private async void PrivacyPolicy()
        {
            if (CheckConnexion())
            {
                // Check if token session is valid and get new one if not
                await new LoginSitecore().CheckSession(PersistanceManager.GetUser(), PersistanceManager.GetPassword());

                var privacyPolicy = await new LegalInformation().GetPrivacyPolicy(PersistanceManager.GetLanguageName());
                await this._Navigation.PushAsync(new LegalInformationView(privacyPolicy.Title, privacyPolicy.Content, true));
            }
        }

        /// <summary>
        /// Shown modally inside its own NavigationPage so the login page has a navigation bar; no
        /// connection check is made.
        /// </summary>
        private async void LogIn()
        {
            await this._Navigation.PushModalAsync(new NavigationPage(new LoginView(false))
            {
                BarTextColor = Color.FromHex("#13294A")
            });
        }

        private void ShowLogOutAlert()
        {
            MessagingCenter.Send(this, "ShowAlert", (int)MessageType.LogOut);
        }

        /// <summary>
        /// Stops analytics, awaits the lawyer-list clean, then clears all persisted data, and
        /// finally replaces MainPage with the login selector so no page of the session stays on the
        /// navigation stack.
        /// </summary>
        public async void LogOut()
        {
            DependencyService.Get<IFirebaseAnalytics>().StopAnalytics();

            await App.Database.CleanLawyerList();

            PersistanceManager.CleanAllData();

            Application.Current.MainPage = new NavigationPage(new Views.Login.LoginSelectorView())
            {
                BarTextColor = Color.FromHex("#13294A")
            };
        }
        #endregion

        /// <summary>
        /// Returns true when online; otherwise sends "ShowAlert" with MessageType.NoInternet and
        /// returns false, so callers only need to test the result.
        /// </summary>
        public bool CheckConnexion()
        {
            var inspector = new ConnexionInspector();

            if (inspector.IsConnectedToInternet())
            {
                return true;
            }
            else
            {
                MessagingCenter.Send(this, "ShowAlert", (int)MessageType.NoInternet);
            }

            return false;
        }
    }
}
