using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using RalroRex.LocalStorage;
using Xamarin.Forms;
using Xunit;

namespace RalroRex.Tests
{
    public class TabsTests : PhoneTest
    {
        private int Opened(string uri) => Phone.Log.Count(l => l == "phone opens: " + uri);

        [Fact]
        public void Home_shows_the_CMS_texts_and_its_alert_page_calls_and_emails_the_country()
        {
            StartAsGuest();
            Assert.Contains("Press the button below", Phone.Screen);
            Assert.Equal(("dawnraid.de@taldaren.example", "+49 30 2000 0000"), (PersistanceManager.GetDefaultEmail(), PersistanceManager.GetDefaultPhone()));

            Phone.Tap("toolbar: Alert");
            Assert.Contains("analytics: AlertButtonPressed Country=Germany Language=en User=AppGuestUser", Phone.Log);
            Phone.Tap("phoneButton");
            Assert.Equal(1, Opened("tel:+49 30 2000 0000"));
            Assert.Contains("ALERT: Next step", Phone.Screen);
            Phone.Tap("Cancel");

            Phone.Tap("messageButton");
            Assert.Contains(Phone.Log, l => l.StartsWith("phone opens: mailto:dawnraid.de@taldaren.example?subject=Dawn%20raid%20alert") && l.Contains("Country%3A%20Germany"));
            Phone.GoToTab("Lawyers");
            Phone.GoToTab("Home");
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
            Assert.DoesNotContain(Phone.Log, l => l.StartsWith("phone opens:"));
        }

        [Fact]
        public async Task Instructions_checklist_ticks_are_saved_and_move_the_progress_bar()
        {
            StartAsGuest("Germany", 1);
            Phone.GoToTab("Instructions");
            Assert.Contains("[3] row: Recht und Geschäftsführung", Phone.Screen);
            Phone.Tap("row: Recht");
            Assert.Contains("progress: 0%", Phone.Screen);
            Assert.Contains("Erste Schritte", Phone.Screen);
            Assert.Contains("Führen Sie eine Liste", Phone.Screen);

            Phone.Tap("emptycheck");
            Assert.Contains("progress: 50%", Phone.Screen);
            Phone.Tap("emptycheck");
            Assert.Contains("progress: 100%", Phone.Screen);
            Phone.Tap("CONTACT BY EMAIL");
            Assert.Contains(Phone.Log, l => l.StartsWith("phone opens: mailto:it-support@client.example?subject=&body=Bitte%20stoppen"));

            var role = (await App.Database.GetRoleList("de")).Single(r => r.Title.StartsWith("Recht"));
            var steps = (await App.Database.GetLocalInstructionList(role.SitecoreId, "de")).Where(s => s.KindOfCell == "CheckBox").ToList();
            Assert.True(await App.Database.CheckInstruction(steps[0].SitecoreId, "de"));

            Phone.Tap("Read the most important rules");
            Phone.Tap("Ruhe bewahren");
            Assert.Contains("Seien Sie höflich", Phone.Screen);
            Phone.Tap("Read Guidelines");
            Assert.Contains("tabs: [1] Home  [2] Instructions  [3] Guidelines*", Phone.Screen);

            Phone.GoToTab("Instructions");
            Phone.Do("back");
            Phone.Tap("To reset your selected checklist items");
            Assert.Contains("[5] Settings*", Phone.Screen);
        }

        [Fact]
        public void Guidelines_show_each_authority_of_a_section_and_remember_the_chosen_one()
        {
            StartAsAccount();
            Phone.GoToTab("Guidelines");
            Assert.Contains("For inspections by Federal Cartel Office and European Commission", Phone.Screen);
            Phone.Tap("row: Before the inspection");
            Assert.Contains("analytics: OpenGuideline Name=Before the inspection", string.Join("\n", Phone.Log));
            Assert.Contains("Officials may wait a short time", Phone.Screen);
            Assert.Contains("Keep a copy of every document taken.", Phone.Screen);

            Phone.Tap("Federal Cartel Office");
            Assert.Contains("Call your lawyer before the search starts.", Phone.Screen);
            Assert.DoesNotContain("German inspections need a court warrant.", Phone.Screen);
            Phone.Tap("Search warrant");
            Assert.Contains("German inspections need a court warrant.", Phone.Screen);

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

            Phone.Do("tap 10");
            var screen = Phone.Screen;
            Assert.True(screen.IndexOf("Emergency contact") < screen.IndexOf("Lea Fischer") && screen.IndexOf("Lea Fischer") < screen.IndexOf("Anna Becker"), screen);
            Phone.Do("tap 10");
            screen = Phone.Screen;
            Assert.True(screen.IndexOf("Jonas Weber") < screen.IndexOf("Anna Becker") && screen.IndexOf("Anna Becker") < screen.IndexOf("Lea Fischer"), screen);
            Assert.Single(Phone.Targets, t => t.Text.Contains("favoriteFull"));

            Phone.Do("tap 4");
            Assert.DoesNotContain("Emergency contact", Phone.Screen);
            Assert.Equal(new[] { "Anna Becker", "Jonas Weber", "Lea Fischer" }, Phone.Screen.Split('\n').Where(l => l.Contains(" ") && new[] { "Anna", "Jonas", "Lea " }.Any(l.StartsWith)));
        }

    }
}
