/*
 * Exercises the app's local storage against real files. DawnRaidDatabase holds cached content
 * lists, offline texts and checklist marks, and PersistanceManager keeps login, settings and
 * contact data in the AccountStore file. xUnit builds a new instance of the class for every test,
 * so the constructor gives each test its own temporary folder, database file and account store
 * path. Because of that, no test sees data another test wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RalroRex.LocalStorage;
using RalroRex.LocalStorage.DataObjects;
using Xamarin.Auth;
using Xunit;

namespace RalroRex.Tests
{
    public class LocalStorageTests
    {
        /// <summary>
        /// A fresh GUID in the name keeps every test's folder distinct, even when folders from
        /// earlier runs are still on disk.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ralrorex-storage-" + Guid.NewGuid());
        private readonly DawnRaidDatabase database;

        public LocalStorageTests()
        {
            Directory.CreateDirectory(folder);
            database = new DawnRaidDatabase(Path.Combine(folder, "test.db3"));
            // This is a static setting that PersistanceManager writes through, as the file check
            // in the last test shows. It must therefore be set before any PersistanceManager call
            // in a test.
            AccountStore.FilePath = Path.Combine(folder, "accounts.json");
        }

        [Fact]
        public async Task Lawyer_list_is_replaced_and_one_emergency_contact_is_kept_apart()
        {
            // A second update replaces the whole list instead of merging. Afterwards A and B are
            // gone, and C, D and E keep their insertion order.
            await database.UpdateLawyerList(new List<Lawyer> { new Lawyer { SitecoreID = "A" }, new Lawyer { SitecoreID = "B" } });
            await database.UpdateLawyerList(new List<Lawyer> { new Lawyer { SitecoreID = "C" }, new Lawyer { SitecoreID = "D" }, new Lawyer { SitecoreID = "E" } });
            var lawyers = (await database.GetLawyerList());
            Assert.Equal(new[] { "C", "D", "E" }, lawyers.Select(l => l.SitecoreID));

            // Only one contact lawyer is held apart from the list. Selecting C takes C out of the
            // list. Selecting D then takes D out and puts C back, leaving contact D and list C, E.
            await database.SelectLawyerAsContact(lawyers[0]);
            await database.SelectLawyerAsContact(lawyers[1]);
            Assert.Equal("D", (await database.GetContactLawyer()).SitecoreID);
            Assert.Equal(new[] { "C", "E" }, (await database.GetLawyerList()).Select(l => l.SitecoreID));

            // Unselecting puts the contact back into the list, which then holds all three lawyers
            // again.
            await database.UnselectLawyerAsContact((await database.GetContactLawyer()));
            Assert.Null((await database.GetContactLawyer()));
            Assert.Equal(3, (await database.GetLawyerList()).Count);

            await database.CleanLawyerList();
            Assert.Empty((await database.GetLawyerList()));
        }

        [Fact]
        public async Task Offline_texts_are_kept_by_key_and_language_and_authority_names_for_all_languages()
        {
            // A key that was never stored gives an empty string, not null.
            Assert.Equal("", (await database.GetOfflineText("HomeSubText", "en")));
            await database.SetOfflineText("HomeSubText", "en", "old");
            // A second value for the same key and language overwrites the first. The German value
            // is kept beside it as a separate entry.
            await database.SetOfflineText("HomeSubText", "en", "new");
            await database.SetOfflineText("HomeSubText", "de", "neu");
            Assert.Equal("new", (await database.GetOfflineText("HomeSubText", "en")));
            Assert.Equal("neu", (await database.GetOfflineText("HomeSubText", "de")));

            await database.SetAuthorityNames(new List<string> { "A", "B" });
            // Authority names are replaced as a whole list. Replacing them leaves the offline
            // texts untouched, as the last check shows.
            await database.SetAuthorityNames(new List<string> { "C" });
            Assert.Equal(new[] { "C" }, (await database.GetAuthorityNames()));
            Assert.Equal("new", (await database.GetOfflineText("HomeSubText", "en")));
        }

        [Fact]
        public async Task Content_caches_are_replaced_only_within_their_language_parent_and_user()
        {
            // Each role update replaces only the cached roles of its own language. The second
            // English list drops R1 from English, while the German R1 stays.
            await database.UpdateRoleList(new List<InstructionRoleLocal> { new InstructionRoleLocal { SitecoreId = "R1", Language = "en" } }, "en");
            await database.UpdateRoleList(new List<InstructionRoleLocal> { new InstructionRoleLocal { SitecoreId = "R1", Language = "de" } }, "de");
            await database.UpdateRoleList(new List<InstructionRoleLocal> { new InstructionRoleLocal { SitecoreId = "R2", Language = "en" } }, "en");
            Assert.Equal(new[] { "R2" }, (await database.GetRoleList("en")).Select(r => r.SitecoreId));
            Assert.Single((await database.GetRoleList("de")));

            // Instruction lists are keyed by parent id and language. Updating R2 keeps R1's
            // entries, and the third call replaces I1 with I3 under R1 only.
            await database.UpdateLocalInstructionList(new List<InstructionLocal> { new InstructionLocal { SitecoreId = "I1", ParentSitecoreId = "R1", Language = "en" } }, "R1", "en");
            await database.UpdateLocalInstructionList(new List<InstructionLocal> { new InstructionLocal { SitecoreId = "I2", ParentSitecoreId = "R2", Language = "en" } }, "R2", "en");
            await database.UpdateLocalInstructionList(new List<InstructionLocal> { new InstructionLocal { SitecoreId = "I3", ParentSitecoreId = "R1", Language = "en" } }, "R1", "en");
            Assert.Equal(new[] { "I3" }, (await database.GetLocalInstructionList("R1", "en")).Select(i => i.SitecoreId));
            // The content check is also per parent and language. R1 was never stored in German, so
            // that check is false.
            Assert.True((await database.HasLocalInstructionContent("R2", "en")));
            Assert.False((await database.HasLocalInstructionContent("R1", "de")));

            // Guideline sections are additionally kept per user. John's update leaves Jane's
            // section in place, and Jane has nothing in German.
            await database.UpdateGuidelineSectionList(new List<GuidelineSectionLocal> { new GuidelineSectionLocal { SitecoreId = "S1", Language = "en", User = "jane" } }, "en", "jane");
            await database.UpdateGuidelineSectionList(new List<GuidelineSectionLocal> { new GuidelineSectionLocal { SitecoreId = "S2", Language = "en", User = "john" } }, "en", "john");
            Assert.Equal(new[] { "S1" }, (await database.GetGuidelineSectionList("en", "jane")).Select(s => s.SitecoreId));
            Assert.Empty((await database.GetGuidelineSectionList("de", "jane")));

            // Authorities hold one record per parent and language. The second update replaces its
            // Values, and a parent that was never stored gives null.
            await database.UpdateLocalAuthoritiesList(new AuthoritiesLocal { ParentSitecoreId = "S1", Language = "en", Values = "old" }, "S1", "en");
            await database.UpdateLocalAuthoritiesList(new AuthoritiesLocal { ParentSitecoreId = "S1", Language = "en", Values = "new" }, "S1", "en");
            Assert.Equal("new", (await database.GetLocalAuthoritiesList("S1", "en")).Values);
            Assert.False((await database.HasLocalAuthoritiesContent("S1", "de")));
            Assert.Null((await database.GetLocalAuthoritiesList("S2", "en")));

            Assert.False((await database.HasMostImportantRuleContent("en")));
            // This update takes no language argument, yet the second English list still replaces
            // the first. German stays empty, and its content check stays false.
            await database.UpdateMostImportantRuleList(new List<MostImportantRuleLocal> { new MostImportantRuleLocal { AccordionTitle = "A", Language = "en" } });
            await database.UpdateMostImportantRuleList(new List<MostImportantRuleLocal> { new MostImportantRuleLocal { AccordionTitle = "B", Language = "en" } });
            Assert.Equal(new[] { "B" }, (await database.GetMostImportantRuleList("en")).Select(r => r.AccordionTitle));
            Assert.False((await database.HasMostImportantRuleContent("de")));
            Assert.Empty((await database.GetMostImportantRuleList("de")));
        }

        [Fact]
        public async Task Checklist_marks_are_kept_per_language_and_reset_by_language()
        {
            // Marks are stored per instruction id and language, so marking I1 in German is
            // separate from English. Removing I2 clears only that one mark.
            await database.SaveInstruction("I1", "en");
            await database.SaveInstruction("I2", "en");
            await database.SaveInstruction("I1", "de");
            await database.RemoveInstruction("I2", "en");
            Assert.True((await database.CheckInstruction("I1", "en")));
            Assert.False((await database.CheckInstruction("I2", "en")));

            // Clearing by language drops every English mark but keeps the German mark on I1.
            await database.CleanInstructionList("en");
            Assert.False((await database.CheckInstruction("I1", "en")));
            Assert.True((await database.CheckInstruction("I1", "de")));
        }

        [Fact]
        public void Login_settings_and_contact_are_kept_in_the_account_store_file()
        {
            // Before SetLogin these setters have no visible effect: the getters still give null
            // and an empty contact map. Settings therefore need a stored login first.
            PersistanceManager.SetPhone("1", "+1");
            PersistanceManager.SetLanguage("de", "L");
            PersistanceManager.SetDefaultEmail("x@example.com");
            Assert.Null(PersistanceManager.GetPhoneNumber());
            Assert.Null(PersistanceManager.GetCountryDisplayName());
            Assert.Empty(PersistanceManager.GetContactDetails());

            PersistanceManager.SetLogin("jane", "secret");
            PersistanceManager.SetSettings("Germany", "Deutschland", "C1", "en", "L1", "+49", "301", "de@example.com", "+49 30");
            PersistanceManager.SetSelectedAuthority("A1");
            PersistanceManager.SetPhone("302", "+49");
            PersistanceManager.SetLanguage("de", "L2");
            PersistanceManager.SetContactSettings("Jane", "Doe", "Jane Doe", "Org", "Counsel", "Legal", "Berlin", "Industry", "Anna");

            // The account is written as JSON to the file set in the constructor, with a Password
            // property holding the value given to SetLogin.
            Assert.Contains("\"Password\":\"secret\"", File.ReadAllText(AccountStore.FilePath));
            Assert.Equal(("jane", "secret"), (PersistanceManager.GetUser(), PersistanceManager.GetPassword()));
            // The language name is "de" although SetSettings passed "en", because the later
            // SetLanguage call overwrote it.
            Assert.Equal(("Germany", "Deutschland", "C1", "de"), (PersistanceManager.GetCountryName(), PersistanceManager.GetCountryDisplayName(), PersistanceManager.GetCountryId(), PersistanceManager.GetLanguageName()));
            // In the same way, SetPhone replaced number 301 with 302. The default email and phone
            // still come from SetSettings.
            Assert.Equal(("+49", "302", "de@example.com", "+49 30"), (PersistanceManager.GetPhonePrefix(), PersistanceManager.GetPhoneNumber(), PersistanceManager.GetDefaultEmail(), PersistanceManager.GetDefaultPhone()));
            Assert.Equal("A1", PersistanceManager.GetSelectedAuthority());
            // GetName gives the third contact argument, the full name, not the first and last
            // names joined.
            Assert.Equal("Jane Doe", PersistanceManager.GetName());
            // The ninth contact argument is kept under the key BestAtTALDAREN.
            Assert.Equal("Anna", PersistanceManager.GetContactDetails()["BestAtTALDAREN"]);

            // A later SetSettings with another country leaves the selected authority empty, and
            // null phone values pass without error.
            PersistanceManager.SetSettings("Other", "Other", "C2", "en", "L1", null, null, "", "");
            Assert.Equal("", PersistanceManager.GetSelectedAuthority());

            // CleanAllData drops the login along with everything stored under it. The getters fall
            // back to null and an empty contact map, as they were before login.
            PersistanceManager.CleanAllData();
            Assert.Null(PersistanceManager.GetUser());
            Assert.Null(PersistanceManager.GetCountryId());
            Assert.Empty(PersistanceManager.GetContactDetails());
        }
    }
}
