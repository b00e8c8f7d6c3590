/*
 * Signs an account in to Sitecore and sets the app up for it. Login checks the connection and the
 * fields, stores the login, records it with LoginTracker and saves the contact's details. It then
 * either rebuilds the tabs, when opened from Settings, or goes on to the country and language
 * screen. The forgot-password and request-access commands open web pages in WebViewerView, and
 * every command first checks the connection.
 */
using System.Windows.Input;
using RalroRex.LocalStorage;
using RalroRex.Models.Connexion;
using RalroRex.Services.Sitecore.Custom_Events;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Services.Sitecore.Settings;
using RalroRex.ViewModels.Base;
using RalroRex.Views.Alerts;
using RalroRex.Views.Login;
using RalroRex.Views.Tabbed;
using RalroRex.Views.WebViewer;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace RalroRex.ViewModels.Login
{
    /// <summary>
    /// Account sign-in, either on first use (then the settings are chosen) or from Settings (then
    /// the tabs are rebuilt on Settings).
    /// </summary>
    public class LoginViewModel : MVVMBase
    {
        private INavigation _Navigation;
        private bool _FromSettings;
        /// <summary>
        /// This is set while Login runs. The command is async void, so without it a second tap
        /// during the awaits would start another login.
        /// </summary>
        private bool _IsBusy;

        public string Email { get; set; }
        public string Password { get; set; }

        public ICommand Login_Click { get; private set; }
        public ICommand ForgotPass_Click { get; private set; }
        public ICommand RequestAccess_Click { get; private set; }

        public LoginViewModel(INavigation navigation, bool fromSettings)
        {
            _Navigation = navigation;
            _FromSettings = fromSettings;

            Login_Click = new Command(Login);
            ForgotPass_Click = new Command(ForgotPassword);
            RequestAccess_Click = new Command(RequestAccess);
        }

        private async void Login()
        {
            if (_IsBusy || !CheckConnexion())
            {
                return;
            }

            _IsBusy = true;
            var login = new LoginSitecore();

            // Empty fields fail without a server call. The email is trimmed both here and when
            // stored, while the password is used as typed.
            if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password) || !await login.DoLoginOnSitecore(Email.Trim(), Password))
            {
                await PopupNavigation.Instance.PushAsync(new LoginErrorAlertView());
                // The flag is cleared on failure so the user can try again.
                _IsBusy = false;
                return;
            }

            PersistanceManager.SetLogin(Email.Trim(), Password);
            await new LoginTracker().TrackLogin();

            var contact = await new ContactInformation().GetContact();
            // A null contact leaves the stored contact settings as they were.
            if (contact != null)
            {
                PersistanceManager.SetContactSettings(contact.FirstName, contact.LastName, contact.Name, contact.Organisation, contact.JobTitle,
                    contact.Role, contact.GeoLocation, contact.IndustrySector, contact.BestAtTALDAREN);
            }

            if (_FromSettings)
            {
                // Login was shown modally from Settings, so it is closed before the tabs are
                // rebuilt with TabbedMainView(true).
                await _Navigation.PopModalAsync();
                Application.Current.MainPage = new MainNavigationPage(new TabbedMainView(true));
            }
            else
            {
                // On first sign-in, GuestView(true) asks for the country and language and keeps
                // this stored login.
                await _Navigation.PushAsync(new GuestView(true));
            }
            _IsBusy = false;
        }

        private async void ForgotPassword()
        {
            if (CheckConnexion())
            {
                await _Navigation.PushAsync(new WebViewerView("Forgot password", new OtherSettings().GetForgotPasswordUrl(), true));
            }
        }

        private async void RequestAccess()
        {
            if (CheckConnexion())
            {
                // The link is read in the stored language, and an unreadable link comes back as
                // "".
                var link = await new OtherSettings().GetRequestAccessLink(PersistanceManager.GetLanguageName());
                await _Navigation.PushAsync(new WebViewerView("Request TALDAREN Dawn Raid Assistant account", link, true));
            }
        }

        private bool CheckConnexion()
        {
            if (new ConnexionInspector().IsConnectedToInternet())
            {
                return true;
            }

            // The view shows the no-connection alert on this message, and callers stop when this
            // returns false.
            MessagingCenter.Send(this, "NoConnectionAlert");
            return false;
        }
    }
}
