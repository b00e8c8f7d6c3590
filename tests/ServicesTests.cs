/*
 * Tests the content service classes directly against the test server, with no UI involved. Every
 * service call reads the shared static SitecoreSession.Session, so each test first signs in
 * through LoginSitecore as a guest or as the account. Inside a test, the order of the login calls
 * decides what the later calls return. The assertions fix the exact content the server returns for
 * each country, role, section and language. SitecoreServer.RegisteredEvents is read to observe
 * what the login tracker records.
 */
using System.Linq;
using System.Threading.Tasks;
using RalroRex.Services.Sitecore;
using RalroRex.Services.Sitecore.Content;
using RalroRex.Services.Sitecore.Custom_Events;
using RalroRex.Services.Sitecore.Guidelines;
using RalroRex.Services.Sitecore.Instructions;
using RalroRex.Services.Sitecore.Login;
using RalroRex.Services.Sitecore.Models;
using RalroRex.Services.Sitecore.Settings;
using Sitecore.MobileSDK.API;
using Xunit;

namespace RalroRex.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Credentials the test server must accept as a registered account; the refused-login cases
        /// change only the password.
        /// </summary>
        private const string Account = "jane.doe@client.example";
        private const string AccountPassword = "Dawn-Raid-2026";

        /// <summary>
        /// Finds a country by its exact display name in the current session's country list,
        /// fetching the list again on every call. Single throws if the name is missing or appears
        /// twice, so a caller must sign in before using it.
        /// </summary>
        private static async Task<CountryModel> Country(string name)
        {
            return (await new Countries().GetCountryList()).Single(c => c.CountryName == name);
        }

        [Fact]
        public async Task Guest_and_account_sign_in_and_a_wrong_password_is_refused()
        {
            var login = new LoginSitecore();
            // The guest session is kept so the test can show that the failed account login below
            // leaves it in place.
            Assert.True(await login.DoLoginAnonymous());
            var guestSession = SitecoreSession.Session;

            // A refused login must not replace the stored session; Assert.Same compares
            // references, so a rebuilt but equal session would also fail.
            Assert.False(await login.DoLoginOnSitecore(Account, "wrong"));
            Assert.Same(guestSession, SitecoreSession.Session);

            // The guest pair also succeeds through the account login path, and IsAnonymous
            // recognises only that pair as the guest one.
            Assert.True(await login.DoLoginOnSitecore(Constants._AnName, Constants._AnKey));
            Assert.True(login.IsAnonymous(Constants._AnName, Constants._AnKey));
            Assert.True(await login.DoLoginOnSitecore(Account, AccountPassword));
            Assert.False(login.IsAnonymous(Account, AccountPassword));
            Assert.NotSame(guestSession, SitecoreSession.Session);
        }

        [Fact]
        public async Task CheckSession_keeps_a_valid_session_and_renews_a_failing_one()
        {
            var login = new LoginSitecore();
            // When the session still works, CheckSession must keep the very same instance rather
            // than rebuild it.
            await login.DoLoginOnSitecore(Account, AccountPassword);
            var session = SitecoreSession.Session;
            await login.CheckSession(Account, AccountPassword);
            Assert.Same(session, SitecoreSession.Session);

            // A session with a bad password is forced in. The failing session shows up as an empty
            // country list, not as an exception.
            SitecoreSession.Session = SitecoreSSCSessionBuilder.AuthenticatedSessionWithHost(Constants._Website)
                .Credentials(Constants._UserDomain, Account, "expired").BuildSession();
            Assert.Empty(await new Countries().GetCountryList());
            // CheckSession replaces the failing session with a new one built from the given
            // credentials, after which all three countries come back.
            await login.CheckSession(Account, AccountPassword);
            Assert.Equal(3, (await new Countries().GetCountryList()).Count);

            // With no session and null credentials, CheckSession must produce a working guest
            // session. It authenticates, but sections, which guests cannot see, stay empty.
            SitecoreSession.Session = null;
            await login.CheckSession(null, null);
            Assert.True(await SitecoreSession.Session.AuthenticateAsync());
            Assert.Empty(await new Sections().GetSectionList("en"));
        }

        [Fact]
        public async Task Countries_have_settings_with_their_languages()
        {
            await new LoginSitecore().DoLoginAnonymous();
            // Assert.Equal on sequences compares element by element, so the server order of
            // countries is part of the contract.
            Assert.Equal(new[] { "Germany", "United Kingdom", "Other" }, (await new Countries().GetCountryList()).Select(c => c.CountryName));

            var germany = await new CountrySettings().GetCountrySettings((await Country("Germany")).SitecoreId);
            // One tuple checks display name, default email and default phone together.
            Assert.Equal(("Germany", "dawnraid.de@taldaren.example", "+49 30 2000 0000"), (germany.CountryDisplayName, germany.CountryDefaultEmailTo, germany.CountryDefaultPhone));
            Assert.Equal(new[] { "en", "de" }, germany.LanguagesList.Select(l => l.LanguageName));

            var other = await new CountrySettings().GetCountrySettings((await Country("Other")).SitecoreId);
            // A country without a default email yields an empty string, not null.
            Assert.Equal("", other.CountryDefaultEmailTo);
        }

        [Fact]
        public async Task Roles_have_checklists_with_every_kind_of_cell_and_rules_in_the_language_asked()
        {
            await new LoginSitecore().DoLoginAnonymous();
            var roles = await new Roles().GetRolList("de");
            Assert.Equal(new[] { "Empfang", "Recht und Geschäftsführung" }, roles.Select(r => r.Title));
            // Role images are absolute URLs: Constants._Website followed by a media path.
            Assert.All(roles, r => Assert.StartsWith(Constants._Website + "-/media/", r.Image));

            // roles[1] is the second role of the German list; its steps are then requested in
            // English, so the role ID does not depend on language.
            var steps = await new Instructions().GetInstructionList(roles[1].SitecoreId, "en");
            Assert.Equal(new[] { "Step", "CheckBox", "CheckBox", "Information" }, steps.Select(s => s.KindOfCell));
            // HasButtons is true only for the third cell, a checkbox whose single button carries
            // the default recipient and the mail template.
            Assert.Equal(new[] { false, false, true, false }, steps.Select(s => s.HasButtons));
            Assert.Equal("it-support@client.example", steps[2].Buttons.Single().DefaultToEmail);
            Assert.Contains("automatic deletion", steps[2].Buttons.Single().EmailTemplate);

            Assert.Equal(new[] { "Ruhe bewahren", "Keine Dokumente vernichten" }, (await new MostImportantRules().GetMostImportantRuleList("de")).Select(r => r.AccordionTitle));
        }

        [Fact]
        public async Task Guideline_sections_are_hidden_from_guests_and_authorities_follow_the_EU_flag()
        {
            var login = new LoginSitecore();
            await login.DoLoginAnonymous();
            // Guests get an empty section list rather than an error.
            Assert.Empty(await new Sections().GetSectionList("en"));

            await login.DoLoginOnSitecore(Account, AccountPassword);
            var sections = await new Sections().GetSectionList("en");
            Assert.Equal(new[] { "Before the inspection", "During the inspection" }, sections.Select(s => s.Title));

            var germany = await Country("Germany");
            // GetAuthorityList takes country ID, country name, section ID and language. For
            // Germany it lists the European body before the national one, while
            // GetAuthorityTitleList returns the same two in the opposite order. The United Kingdom
            // gets only its national authority.
            var authorities = await new Authorities().GetAuthorityList(germany.SitecoreId, "Germany", sections[0].SitecoreId, "de");
            Assert.Equal(new[] { "Europäische Kommission", "Bundeskartellamt" }, authorities.Select(a => a.AuthorityTitle));
            Assert.Equal(new[] { "Accordion", "Information", "SimpleText" }, authorities[1].Guidelines.Select(g => g.KindOfGuideline));
            Assert.Equal(new[] { "Bundeskartellamt", "Europäische Kommission" }, await new Authorities().GetAuthorityTitleList(germany.SitecoreId, "Germany", "de"));

            var uk = await Country("United Kingdom");
            var ukAuthorities = await new Authorities().GetAuthorityList(uk.SitecoreId, "United Kingdom", sections[1].SitecoreId, "en");
            Assert.Equal("Competition and Markets Authority", ukAuthorities.Single().AuthorityTitle);
            Assert.Equal(new[] { "Competition and Markets Authority" }, await new Authorities().GetAuthorityTitleList(uk.SitecoreId, "United Kingdom", "en"));
        }

        [Fact]
        public async Task Lawyers_come_with_their_office_names_and_pictures()
        {
            await new LoginSitecore().DoLoginAnonymous();
            var lawyers = await new Lawyers().GetCountryLawyers((await Country("Germany")).SitecoreId, "de");
            Assert.Equal(new[] { "Anna Becker", "Jonas Weber", "Lea Fischer" }, lawyers.Select(l => l.DisplayName));
            Assert.Equal(new[] { "Berlin", "München", "Berlin" }, lawyers.Select(l => l.Office));
            // Lawyer pictures are served as .ashx handler URLs.
            Assert.All(lawyers, l => Assert.EndsWith(".ashx", l.ImageUrl));
            // A country with no lawyers yields an empty list.
            Assert.Empty(await new Lawyers().GetCountryLawyers((await Country("Other")).SitecoreId, "en"));
        }

        [Fact]
        public async Task An_account_gets_its_contact_data_and_its_login_is_recorded()
        {
            await new LoginSitecore().DoLoginAnonymous();
            // A guest session has no contact, so GetContact returns null.
            Assert.Null(await new ContactInformation().GetContact());

            await new LoginSitecore().DoLoginOnSitecore(Account, AccountPassword);
            var contact = await new ContactInformation().GetContact();
            Assert.Equal(("Jane Doe", "Client Industries", "Anna Becker"), (contact.Name, contact.Organisation, contact.BestAtTALDAREN));

            // Login events are recorded as the user domain and the account name joined by a
            // backslash. Counting before and after makes the check independent of logins from
            // other tests.
            var before = SitecoreServer.RegisteredEvents.Count(e => e == Constants._UserDomain + "\\" + Account);
            await new LoginTracker().TrackLogin();
            Assert.Equal(before + 1, SitecoreServer.RegisteredEvents.Count(e => e == Constants._UserDomain + "\\" + Account));
        }

        [Fact]
        public async Task Texts_links_and_legal_pages_come_in_the_language_asked_or_the_default_one()
        {
            await new LoginSitecore().DoLoginAnonymous();
            Assert.StartsWith("Drücken Sie", await new DynamicTexts().GetHomePageText("de"));
            Assert.Contains("Alarmknopf", await new DynamicTexts().GetPannicButtonText("de"));
            Assert.Contains("Request an account", await new DynamicTexts().GetGuidelinesSubheaderForGuestText("en"));
            Assert.Equal("http://www.news.example/de/request-access", await new OtherSettings().GetRequestAccessLink("de"));
            // GetForgotPasswordUrl is synchronous and builds its URL under
            // Constants._CyroTroWebsite.
            Assert.StartsWith(Constants._CyroTroWebsite, new OtherSettings().GetForgotPasswordUrl());

            // A null language still returns a page; here it is the English one.
            Assert.Equal("Terms and Conditions", (await new LegalInformation().GetTermsAndConditions(null)).Title);
            var privacy = await new LegalInformation().GetPrivacyPolicy("de");
            Assert.Equal("Datenschutzerklärung", privacy.Title);
            Assert.StartsWith("<p>", privacy.Content);
        }
    }
}
