/*
 * Exercises the four content tabs and the Settings tab of the main view through the Phone driver.
 * The tests check screen text and the driver log of opened URIs, analytics and spinner entries.
 * They also check PersistanceManager values and the local App.Database cache. Online tests start
 * through StartAsGuest or StartAsAccount. Offline tests then turn connectivity off and call Start
 * again, so every page must come from the cache. Two tests use reflection: one blanks image fields
 * in the server's non-public Data, and one drives FinishToDownload on a fresh TabbedMainView.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.Connectivity;
using RalroRex.LocalStorage;
using Sitecore.MobileSDK.API;
using Xamarin.Forms;
using Xunit;

namespace RalroRex.Tests
{
    public class TabsTests : PhoneTest
    {
        /// <summary>
        /// Counts exact "phone opens:" log entries for a URI, so a test can require that a call or
        /// mail was opened exactly once.
        /// </summary>
        private int Opened(string uri) => Phone.Log.Count(l => l == "phone opens: " + uri);

        [Fact]
        public void Home_shows_the_CMS_texts_and_its_alert_page_calls_and_emails_the_country()
        {
            StartAsGuest();
            Assert.Contains("Press the button below", Phone.Screen);
            Assert.Equal(("dawnraid.de@taldaren.example", "+49 30 2000 0000"), (PersistanceManager.GetDefaultEmail(), PersistanceManager.GetDefaultPhone()));

            Phone.Tap("toolbar: Alert");
            // The analytics entry for the alert button carries country, language and user.
            Assert.Contains("analytics: AlertButtonPressed Country=Germany Language=en User=AppGuestUser", Phone.Log);
            Phone.Tap("phoneButton");
            // The phone button dials the country's default phone, then shows the next-step alert.
            Assert.Equal(1, Opened("tel:+49 30 2000 0000"));
            Assert.Contains("ALERT: Next step", Phone.Screen);
            Phone.Tap("Cancel");

            Phone.Tap("messageButton");
            // The mail link is URL-encoded; its body must include the country line.
            Assert.Contains(Phone.Log, l => l.StartsWith("phone opens: mailto:dawnraid.de@taldaren.example?subject=Dawn%20raid%20alert") && l.Contains("Country%3A%20Germany"));
            Phone.GoToTab("Lawyers");
            Phone.GoToTab("Home");
            // Switching away and back to Home brings the next-step alert up again. Its button
            // jumps to the Instructions tab.
            Assert.Contains("ALERT: Next Step", Phone.Screen);
            Phone.Tap("Go to Instructions");
            Assert.Contains("tabs: [1] Home  [2] Instructions*", Phone.Screen);

            Phone.GoToTab("Home");
            Phone.Tap("Disclaimer");
            Assert.Contains("ALERT: Disclaimer", Phone.Screen);
        }

        [Fact]
        public void Home_alert_page_is_not_available_for_the_country_Other()
        {
            Start();
            Phone.Tap("Continue as Guest");
            Phone.Tap("Accept");
            Phone.Tap("Choose your country");
            Phone.Tap("row: Other");
            // Choosing the country Other raises an attention alert, which must be accepted before
            // a language can be picked.
            Assert.Contains("ALERT: Attention", Phone.Screen);
            Phone.Tap("Accept");
            Phone.Pick("Choose your language", 0);
            Phone.Tap("Continue");

            Phone.Tap("BigAlert");
            Phone.Tap("phoneButton");
            Assert.Contains("This action is not available for the 'Other' country.", Phone.Screen);
            Phone.Tap("OK");
            Phone.Tap("messageButton");
            Assert.Contains("This action is not available for the 'Other' country.", Phone.Screen);
            // For Other, neither button may open any URI.
            Assert.DoesNotContain(Phone.Log, l => l.StartsWith("phone opens:"));
        }

        [Fact]
        public async Task Instructions_checklist_ticks_are_saved_and_move_the_progress_bar()
        {
            // Index 1 selects German, so the role titles and steps below appear in German.
            StartAsGuest("Germany", 1);
            Phone.GoToTab("Instructions");
            Assert.Contains("[3] row: Recht und Geschäftsführung", Phone.Screen);
            Phone.Tap("row: Recht");
            Assert.Contains("progress: 0%", Phone.Screen);
            Assert.Contains("Erste Schritte", Phone.Screen);
            Assert.Contains("Führen Sie eine Liste", Phone.Screen);

            // The checklist has two checkbox cells, so the first tick gives 50% and the second
            // 100%.
            Phone.Tap("emptycheck");
            Assert.Contains("progress: 50%", Phone.Screen);
            Phone.Tap("emptycheck");
            Assert.Contains("progress: 100%", Phone.Screen);
            Phone.Tap("CONTACT BY EMAIL");
            Assert.Contains(Phone.Log, l => l.StartsWith("phone opens: mailto:it-support@client.example?subject=&body=Bitte%20stoppen"));

            // Ticks are stored in the local database per step ID and language, so they survive
            // leaving the page.
            var role = (await App.Database.GetRoleList("de")).Single(r => r.Title.StartsWith("Recht"));
            var steps = (await App.Database.GetLocalInstructionList(role.SitecoreId, "de")).Where(s => s.KindOfCell == "CheckBox").ToList();
            Assert.True(await App.Database.CheckInstruction(steps[0].SitecoreId, "de"));

            Phone.Tap("Read the most important rules");
            Phone.Tap("Ruhe bewahren");
            Assert.Contains("Seien Sie höflich", Phone.Screen);
            Phone.Tap("Read Guidelines");
            Assert.Contains("tabs: [1] Home  [2] Instructions  [3] Guidelines*", Phone.Screen);

            Phone.GoToTab("Instructions");
            // Back leaves the checklist; the reset hint on the role list leads to the Settings
            // tab.
            Phone.Do("back");
            Phone.Tap("To reset your selected checklist items");
            Assert.Contains("[5] Settings*", Phone.Screen);
        }

        [Fact]
        public void Guidelines_show_each_authority_of_a_section_and_remember_the_chosen_one()
        {
            StartAsAccount();
            Phone.GoToTab("Guidelines");
            // The subheader names the country's authorities in the account's English language.
            Assert.Contains("For inspections by Federal Cartel Office and European Commission", Phone.Screen);
            Phone.Tap("row: Before the inspection");
            Assert.Contains("analytics: OpenGuideline Name=Before the inspection", string.Join("\n", Phone.Log));
            Assert.Contains("Officials may wait a short time", Phone.Screen);
            Assert.Contains("Keep a copy of every document taken.", Phone.Screen);

            // Tapping an authority switches the guideline content. The search-warrant accordion
            // stays closed until it is tapped.
            Phone.Tap("Federal Cartel Office");
            Assert.Contains("Call your lawyer before the search starts.", Phone.Screen);
            Assert.DoesNotContain("German inspections need a court warrant.", Phone.Screen);
            Phone.Tap("Search warrant");
            Assert.Contains("German inspections need a court warrant.", Phone.Screen);

            // Reopening the section must show the authority chosen before, not the default one.
            Phone.Do("back");
            Phone.Tap("row: Before the inspection");
            Assert.Contains("Call your lawyer before the search starts.", Phone.Screen);
        }

        [Fact]
        public void Guests_get_the_request_access_panel_instead_of_guidelines()
        {
            StartAsGuest();
            Phone.GoToTab("Guidelines");
            Assert.Contains("Guidelines are available to account holders.", Phone.Screen);
            // Guests see no section rows, only the panel with the account request link.
            Assert.DoesNotContain("row:", Phone.Screen);
            Phone.Tap("Request TALDAREN Dawn Raid Assistant account");
            Assert.Contains("web page: http://www.news.example/request-access", Phone.Screen);
        }

        [Fact]
        public void Lawyers_are_called_emailed_and_the_emergency_contact_comes_first()
        {
            StartAsGuest();
            Phone.GoToTab("Lawyers");
            Assert.Contains("TALDAREN lawyers in Germany", Phone.Screen);
            Phone.Tap("+49 89 2000 0002");
            Phone.Tap("lea.fischer@taldaren.example");
            Assert.Equal((1, 1), (Opened("tel:+49 89 2000 0002"), Opened("mailto:lea.fischer@taldaren.example?subject=&body=")));

            // Target 10 is tapped twice. The first tap puts an "Emergency contact" heading and
            // that lawyer first. The second restores the order shown and leaves exactly one full
            // favourite icon.
            Phone.Do("tap 10");
            var screen = Phone.Screen;
            Assert.True(screen.IndexOf("Emergency contact") < screen.IndexOf("Lea Fischer") && screen.IndexOf("Lea Fischer") < screen.IndexOf("Anna Becker"), screen);
            Phone.Do("tap 10");
            screen = Phone.Screen;
            Assert.True(screen.IndexOf("Jonas Weber") < screen.IndexOf("Anna Becker") && screen.IndexOf("Anna Becker") < screen.IndexOf("Lea Fischer"), screen);
            Assert.Single(Phone.Targets, t => t.Text.Contains("favoriteFull"));

            // Tapping target 4 removes the emergency contact heading, and the lawyers return to
            // server order.
            Phone.Do("tap 4");
            Assert.DoesNotContain("Emergency contact", Phone.Screen);
            Assert.Equal(new[] { "Anna Becker", "Jonas Weber", "Lea Fischer" }, Phone.Screen.Split('\n').Where(l => l.Contains(" ") && new[] { "Anna", "Jonas", "Lea " }.Any(l.StartsWith)));
        }

        [Fact]
        public async Task Settings_change_country_language_and_phone_and_rebuild_the_tabs()
        {
            StartAsGuest();
            Phone.GoToTab("Lawyers");
            Phone.GoToTab("Settings");
            Phone.Tap("Phone number");
            // Prefix and number are typed into separate fields by index. They are shown joined as
            // "+447000" but stored apart.
            Phone.Do("type 3 +44");
            Phone.Do("type 4 7000");
            Phone.Tap("GoBackDisable");
            Assert.Contains("Phone number / +447000", Phone.Screen);

            Phone.Tap("Language");
            Phone.Pick("Choose your language", 1);
            Assert.Contains("Language / German", Phone.Screen);
            Phone.GoToTab("Home");
            Assert.Contains("Drücken Sie den Knopf", Phone.Screen);

            Phone.GoToTab("Settings");
            Phone.Tap("Country");
            // A new country resets the language to English and keeps Settings selected. It also
            // updates the default email and replaces the cached lawyers.
            Phone.Tap("row: United Kingdom");
            Assert.Contains("Country / United Kingdom", Phone.Screen);
            Assert.Contains("Language / English", Phone.Screen);
            Assert.Contains("[5] Settings*", Phone.Screen);
            Assert.Equal(("+44", "7000", "dawnraid.uk@taldaren.example"), (PersistanceManager.GetPhonePrefix(), PersistanceManager.GetPhoneNumber(), PersistanceManager.GetDefaultEmail()));
            Assert.Equal(new[] { "Oliver Hughes", "Emily Clarke" }, (await App.Database.GetLawyerList()).Select(l => l.DisplayName));

            Phone.Tap("Need help?");
            Phone.Tap("Terms and Conditions");
            Assert.Contains("These terms govern", Phone.Screen);
            Phone.Tap("GoBackDisable");
            Phone.Tap("Privacy Policy");
            Assert.Contains("Your settings stay on your phone.", Phone.Screen);
            // The help screen opened a support mail with a URL-encoded subject.
            Assert.Contains("phone opens: mailto:dawnraid.support@taldaren.example?subject=TALDAREN%20Dawn%20Raid%20Assistant%20support&body=", Phone.Log);
        }

        [Fact]
        public async Task Settings_reset_the_checklist_after_confirming_and_the_open_checklist_follows()
        {
            StartAsGuest();
            Phone.GoToTab("Instructions");
            Phone.Tap("row: Receptionist");
            Phone.Tap("emptycheck");
            Phone.Tap("emptycheck");
            Assert.Contains("progress: 100%", Phone.Screen);

            Phone.GoToTab("Settings");
            Phone.Tap("Reset checklist items");
            // Cancel must leave the ticks, so the checklist stays at 100%.
            Phone.Tap("Cancel");
            Phone.GoToTab("Instructions");
            Assert.Contains("progress: 100%", Phone.Screen);

            Phone.GoToTab("Settings");
            Phone.Tap("Reset checklist items");
            Phone.Tap("Reset");
            Phone.GoToTab("Instructions");
            // After a confirmed reset, the open checklist shows 0% with no ticked cell, and every
            // step of the role is unticked in the database.
            Assert.Contains("progress: 0%", Phone.Screen);
            Assert.DoesNotContain("fullcheck", Phone.Screen);
            var role = (await App.Database.GetRoleList("en")).First();
            foreach (var step in await App.Database.GetLocalInstructionList(role.SitecoreId, "en"))
            {
                Assert.False(await App.Database.CheckInstruction(step.SitecoreId, "en"));
            }
        }

        [Fact]
        public async Task Settings_log_in_a_guest_and_log_out_after_confirming()
        {
            StartAsGuest();
            Phone.GoToTab("Lawyers");
            Phone.GoToTab("Settings");
            Phone.Tap("Login with your");
            Phone.Type("Email", Account);
            Phone.Type("Password", AccountPassword);
            Phone.Tap("Login");
            Assert.Contains("You are log in as " + Account, Phone.Screen);
            Assert.Contains("[5] Settings*", Phone.Screen);
            Assert.Equal(("Germany", Account), (PersistanceManager.GetCountryName(), PersistanceManager.GetUser()));

            // Cancel keeps the account. Continue clears the stored user, the country ID and the
            // cached lawyers, and stops analytics.
            Phone.Tap("log out");
            Phone.Tap("Cancel");
            Assert.Equal(Account, PersistanceManager.GetUser());
            Phone.Tap("log out");
            Phone.Tap("Continue");
            Assert.Contains("[2] Continue as Guest", Phone.Screen);
            Assert.Null(PersistanceManager.GetUser());
            Assert.Null(PersistanceManager.GetCountryId());
            Assert.Empty(await App.Database.GetLawyerList());
            Assert.Contains("analytics: stopped", Phone.Log);
        }

        [Fact]
        public void Offline_each_tab_shows_what_was_cached()
        {
            StartAsAccount("Germany", 1);
            // Turning connectivity off and starting again forces every tab to use what the first
            // start cached.
            CrossConnectivity.Current.IsConnected = false;
            Start();
            Assert.Contains("tabs:", Phone.Screen);
            Assert.Contains("Drücken Sie den Knopf", Phone.Screen);

            Phone.GoToTab("Instructions");
            Phone.Tap("row: Empfang");
            Assert.Contains("Rufen Sie die Rechtsabteilung an", Phone.Screen);
            Phone.Tap("Read the most important rules");
            Assert.Contains("Keine Dokumente vernichten", Phone.Screen);

            Phone.GoToTab("Guidelines");
            Assert.Contains("For inspections by Bundeskartellamt and Europäische Kommission", Phone.Screen);
            Phone.Tap("row: Während der Nachprüfung");
            Assert.Contains("Anwaltsgeheimnis", Phone.Screen);

            Phone.GoToTab("Lawyers");
            Assert.Contains("Jonas Weber", Phone.Screen);
            Assert.Contains("München", Phone.Screen);
        }

        [Fact]
        public async Task Offline_content_never_cached_gives_the_no_connection_alert()
        {
            StartAsAccount();
            var role = (await App.Database.GetRoleList("en")).First();
            // The cache of one role, one section and the most important rules is cleared, so
            // exactly those pages have nothing to show offline.
            await App.Database.CleanLocalInstructionList(role.SitecoreId, "en");
            var section = (await App.Database.GetGuidelineSectionList("en", Account)).First();
            await App.Database.CleanLocalAuthoritiesList(section.SitecoreId, "en");
            await App.Database.CleanMostImportantRuleList();
            CrossConnectivity.Current.IsConnected = false;
            Start();
            Assert.Contains("tabs:", Phone.Screen);

            Phone.GoToTab("Instructions");
            Phone.Tap("row: " + role.Title);
            Assert.Contains("ALERT: Error", Phone.Screen);
            Phone.Tap("OK");
            // The other role's checklist is still cached and opens, but its rules link fails
            // because the rules were cleared.
            Phone.Tap("row: Legal and management");
            Phone.Tap("Read the most important rules");
            Assert.Contains("ALERT: Error", Phone.Screen);
            Phone.Tap("OK");

            Phone.GoToTab("Guidelines");
            Phone.Tap("row: " + section.Title);
            Assert.Contains("ALERT: Error", Phone.Screen);
            Phone.Tap("OK");

            Phone.GoToTab("Settings");
            // Changing country or language needs the server, so offline both give the connection
            // alert.
            Phone.Tap("Country");
            Assert.Contains("No internet connection", Phone.Screen);
            Phone.Tap("OK");
            Phone.Tap("Language");
            Assert.Contains("No internet connection", Phone.Screen);
        }

        [Fact]
        public void Tabs_run_the_spinner_while_they_download_and_report_to_analytics()
        {
            StartAsAccount();
            var log = string.Join("\n", Phone.Log);
            // The first start logs exactly one spinner-on and one spinner-off entry, with
            // analytics starting between them.
            Assert.Equal(1, Phone.Log.Count(l => l == "spinner: on"));
            Assert.True(log.IndexOf("spinner: on") < log.IndexOf("analytics: started") && log.IndexOf("analytics: started") < log.IndexOf("spinner: off"), log);
            Assert.Equal(1, Phone.Log.Count(l => l == "spinner: off"));

            CrossConnectivity.Current.IsConnected = false;
            Start();
            Assert.Contains("tabs:", Phone.Screen);
            // An offline start shows no spinner, yet analytics still start.
            Assert.DoesNotContain("spinner: on", Phone.Log);
            Assert.Contains("analytics: started", Phone.Log);
        }

        [Fact]
        public async Task The_background_download_goes_on_past_images_that_fail_to_download()
        {
            // Reads the server's non-public static Data and collects every English role, guideline
            // and authority image field. Each entry keeps its field dictionary, key and original
            // value.
            var content = (SitecoreServer.Content)typeof(SitecoreServer).GetProperty("Data", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var images = content.Items.Where(i => i.Fields.ContainsKey("en")).Select(i => i.Fields["en"])
                .SelectMany(f => f.Keys.Where(k => k == "RoleImage" || k == "GuideLineImage" || k == "AuthorityImage").Select(k => (f, k, f[k]))).ToList();
            try
            {
                // The images are blanked only while the account start runs. The finally block
                // restores them even if the start throws, so other tests see the original data.
                foreach (var (fields, key, _) in images) fields[key] = "";
                StartAsAccount();
            }
            finally
            {
                foreach (var (fields, key, value) in images) fields[key] = value;
            }

            // The failed images must neither raise an app error nor stop the download. The spinner
            // still stops, and every role and section gets local content.
            Assert.DoesNotContain(Phone.Log, l => l.StartsWith("app error"));
            Assert.Contains("spinner: off", Phone.Log);
            foreach (var role in await App.Database.GetRoleList("en"))
            {
                Assert.True(await App.Database.HasLocalInstructionContent(role.SitecoreId, "en"), role.Title);
            }
            foreach (var section in await App.Database.GetGuidelineSectionList("en", Account))
            {
                Assert.True(await App.Database.HasLocalAuthoritiesContent(section.SitecoreId, "en"), section.Title);
            }
        }

        [Fact]
        public void The_spinner_stops_only_once_all_four_tabs_have_reported()
        {
            StartAsGuest();
            // Cleared so only entries from the new view below are compared.
            Phone.Log.Clear();
            Page tabs = null;
            var type = typeof(App).Assembly.GetType("RalroRex.Views.Tabbed.TabbedMainView");
            // The view is created and FinishToDownload invoked on Phone.Loop, the same loop, one
            // call at a time.
            Phone.Loop.Execute(() => tabs = (Page)Activator.CreateInstance(type, new object[] { false }));
            Action<string> report = name => Phone.Loop.Execute(() => type.GetMethod("FinishToDownload").Invoke(tabs, new object[] { name }));

            report("Home");
            report("Instructions");
            report("Guidelines");
            // Guidelines reports twice and Settings also reports, yet neither completes the count:
            // only the spinner-on and analytics entries appear until Lawyers reports.
            report("Guidelines");
            report("Settings");
            Assert.Equal(new[] { "spinner: on", "analytics: started" }, Phone.Log);
            report("Lawyers");
            Assert.Equal("spinner: off", Phone.Log.Last());
        }

    }
}
