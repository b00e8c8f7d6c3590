/*
 * Drives the start-up and sign-in screens through the Phone driver inherited from PhoneTest. The
 * tests check the rendered screen text, the values PersistanceManager stores and the login events
 * counted on the test server. Each test sets up stored state (StartAsAccount, StartAsGuest or
 * nothing) and then calls Start. CrossConnectivity.Current.IsConnected is switched off to make the
 * app start without a connection.
 */
using System.Linq;
using RalroRex.LocalStorage;
using RalroRex.Services.Sitecore;
using Plugin.Connectivity;
using Sitecore.MobileSDK.API;
using Xunit;

namespace RalroRex.Tests
{
    public class StartAndLoginTests : PhoneTest
    {
        /// <summary>
        /// Counts server-side login events for the account. Tests compare the count before and
        /// after an action because other tests add to the same total.
        /// </summary>
        private static int LoginEvents => SitecoreServer.RegisteredEvents.Count(e => e == Constants._UserDomain + "\\" + Account);

        [Fact]
        public void Start_with_a_stored_account_signs_in_silently_tracks_the_login_and_refreshes_the_contact()
        {
            StartAsAccount();
            // A stale name is stored first, so the refreshed contact is visible after Start.
            PersistanceManager.SetContactSettings("", "", "Old Name", "", "", "", "", "", "");
            var events = LoginEvents;

            Start();

            // The asterisk marks the selected tab in the screen text. Start must add exactly one
            // login event and overwrite the stored name.
            Assert.Contains("tabs: [1] Home*", Phone.Screen);
            Assert.Equal(events + 1, LoginEvents);
            Assert.Equal("Jane Doe", PersistanceManager.GetName());
        }

        [Fact]
        public void Start_offline_opens_the_cached_tabs_and_without_a_stored_login_shows_the_choice_screen()
        {
            StartAsGuest();
            // Offline, a stored login still opens the tabs, with the home text taken from the
            // cache.
            CrossConnectivity.Current.IsConnected = false;
            Start();
            Assert.Contains("tabs:", Phone.Screen);
            Assert.Contains("Press the button below", Phone.Screen);

            // Once all stored data is cleared, a start with a connection shows the guest or login
            // choice instead of the tabs.
            PersistanceManager.CleanAllData();
            CrossConnectivity.Current.IsConnected = true;
            Start();
            Assert.Contains("[2] Continue as Guest", Phone.Screen);
            Assert.DoesNotContain("tabs:", Phone.Screen);
        }

        [Fact]
        public void Continue_as_guest_stores_the_guest_login_and_settings_and_opens_the_tabs()
        {
            Start();
            Phone.Tap("Continue as Guest");
            Phone.Tap("Accept");
            Phone.Tap("Choose your country");
            Phone.Tap("row: Germany");
            // Choosing a country fills the language picker with its languages. Index 1 is German,
            // which is stored as "de".
            Assert.Contains("options: 0) English | 1) German", Phone.Screen);
            Phone.Pick("Choose your language", 1);
            Phone.Type("entry :", "+49");
            Phone.Tap("Continue");

            Assert.Contains("tabs: [1] Home*", Phone.Screen);
            Assert.Contains("Drücken Sie den Knopf", Phone.Screen);
            // The guest path stores Constants._AnName as the user, together with the chosen
            // country's default email.
            Assert.Equal((Constants._AnName, "Germany", "de", "+49", "dawnraid.de@taldaren.example"),
                (PersistanceManager.GetUser(), PersistanceManager.GetCountryName(), PersistanceManager.GetLanguageName(), PersistanceManager.GetPhonePrefix(), PersistanceManager.GetDefaultEmail()));
        }

        [Fact]
        public void Continue_without_a_country_or_a_language_shows_the_error_and_stores_nothing()
        {
            Start();
            Phone.Tap("Continue as Guest");
            Phone.Tap("Accept");
            // Continue is refused both with nothing chosen and with only a country chosen, and no
            // user is stored.
            Phone.Tap("Continue");
            Assert.Contains("You must select a Country and a Language", Phone.Screen);
            Phone.Tap("OK");

            Phone.Tap("Choose your country");
            Phone.Tap("row: United Kingdom");
            Phone.Tap("Continue");
            Assert.Contains("You must select a Country and a Language", Phone.Screen);
            Assert.Null(PersistanceManager.GetUser());
        }

        [Fact]
        public void Terms_popup_opens_the_legal_pages_comes_back_on_return_and_Decline_closes_it()
        {
            Start();
            Phone.Tap("Continue as Guest");
            Phone.Tap("Terms and Conditions");
            Assert.Contains("== < Terms and Conditions ==", Phone.Screen);
            Assert.Contains("These terms govern", Phone.Screen);

            // Back returns from a legal page to the still-open terms popup. Decline then closes
            // the popup and leaves the choice screen.
            Phone.Do("back");
            Assert.Contains("-- popup --", Phone.Screen);
            Phone.Tap("Privacy Policy");
            Assert.Contains("Your settings stay on your phone.", Phone.Screen);

            Phone.Do("back");
            Phone.Tap("Decline");
            Assert.Contains("[2] Continue as Guest", Phone.Screen);
            Assert.DoesNotContain("-- popup --", Phone.Screen);
        }

        [Fact]
        public void Account_login_refuses_a_wrong_password_then_signs_in_tracks_and_stores_the_contact()
        {
            // Read before Start so the single expected event can be isolated.
            var events = LoginEvents;
            Start();
            Phone.Tap("Login with your");
            Phone.Tap("Accept");
            Phone.Type("Email", Account);
            Phone.Type("Password", "wrong");
            Phone.Tap("Login");
            // A wrong password shows a failure alert that points to password recovery.
            Assert.Contains("Login failed", Phone.Screen);
            Assert.Contains("forgotten your password", Phone.Screen);
            Phone.Tap("OK");

            Phone.Type("Password", AccountPassword);
            Phone.Tap("Login");
            Assert.Contains("Choose your app settings", Phone.Screen);
            // A successful login adds exactly one event and stores the contact details under
            // field-name keys such as "Organisation".
            Assert.Equal(events + 1, LoginEvents);
            Assert.Equal("Client Industries", PersistanceManager.GetContactDetails()["Organisation"]);

            // Settings are chosen after login; the stored user, password and country then reflect
            // the account.
            ChooseSettings("United Kingdom", 0);
            Assert.Contains("tabs: [1] Home*", Phone.Screen);
            Assert.Equal((Account, AccountPassword, "United Kingdom"), (PersistanceManager.GetUser(), PersistanceManager.GetPassword(), PersistanceManager.GetCountryName()));
        }

        [Fact]
        public void Login_page_links_open_the_forgotten_password_and_account_request_pages()
        {
            Start();
            Phone.Tap("Login with your");
            Phone.Tap("Accept");
            Phone.Tap("Forgot password?");
            // The forgotten-password link opens a page under Constants._CyroTroWebsite; back
            // returns to the login page.
            Assert.Contains("web page: " + Constants._CyroTroWebsite + "account/forgotten-password", Phone.Screen);

            Phone.Do("back");
            Phone.Tap("Request TALDAREN Dawn Raid Assistant account");
            Assert.Contains("web page: http://www.news.example/request-access", Phone.Screen);
        }
    }
}
