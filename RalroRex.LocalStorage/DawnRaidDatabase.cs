/*
 * Wraps one SQLite connection as an offline store. The constructor opens or creates the database
 * file at the given path and creates each table, and per-entity methods then read and replace
 * cached content. Most lists use a clean-then-insert pattern: a Clean method deletes one scope
 * with raw SQL, and the Update method inserts the new rows. A scope is the whole table, a
 * language, a parent id and language, or a language and user, so callers should pass rows that
 * belong to the scope they name. Reads filter the same columns through LINQ on Table<T>, and
 * Has/Check methods test existence by fetching the first match. OfflineText also holds authority
 * names under a fixed key.
 */
using RalroRex.LocalStorage.DataObjects;
using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalroRex.LocalStorage
{
    public class DawnRaidDatabase
    {
        /// <summary>
        /// The single connection every method uses; readonly, so it is set once in the constructor
        /// and never replaced.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public DawnRaidDatabase(string dbPath)
        {
            // The last argument stores DateTime values as ticks; CreateTableAsync only creates
            // or extends tables, so existing rows survive. Without FullMutex every call takes the
            // connection's lock, so the tabs' concurrent InsertAll transactions don't interleave.
            database = new SQLiteAsyncConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true);
            // Each Wait blocks the constructing thread until its table exists, so all tables are
            // ready before any method runs; a failure surfaces here wrapped in an
            // AggregateException.
            database.CreateTableAsync<Lawyer>().Wait();
            database.CreateTableAsync<StorageInstructions>().Wait();
            database.CreateTableAsync<OfflineText>().Wait();
            database.CreateTableAsync<InstructionRoleLocal>().Wait();
            database.CreateTableAsync<GuidelineSectionLocal>().Wait();
            database.CreateTableAsync<MostImportantRuleLocal>().Wait();
            database.CreateTableAsync<InstructionLocal>().Wait();
            database.CreateTableAsync<AuthoritiesLocal>().Wait();
        }

        #region Lawyer
        /// <summary>
        /// Deletes every lawyer, including the flagged emergency contact, then inserts the list, so
        /// the contact choice survives only if a passed object carries the flag. If the insert
        /// throws, the table is left empty.
        /// </summary>
        public async Task UpdateLawyerList(List<Lawyer> lawyers)
        {
            await CleanLawyerList();
            await database.InsertAllAsync(lawyers);
        }

        public async Task CleanLawyerList()
        {
            await database.QueryAsync<Lawyer>("DELETE FROM [Lawyer]");
        }

        public Task<List<Lawyer>> GetLawyerList()
        {
            // Rows whose flag is not true, so the current emergency contact is left out;
            // GetContactLawyer returns that row instead.
            return database.Table<Lawyer>().Where(i => i.IsEmegencyContact != true).ToListAsync();
        }

        // contact
        public async Task SelectLawyerAsContact(Lawyer newContact) 
        {
            // The previous contact is unflagged before the new one is flagged, so at most one row
            // stays flagged once both updates complete; lawyers are compared by SitecoreID, not by
            // object identity.
            var oldContact = await GetContactLawyer();
            if (oldContact != null)
            {
                if (newContact.SitecoreID == oldContact.SitecoreID)
                {
                    // Same lawyer already flagged: nothing is written, and newContact's flag
                    // property is left as the caller passed it.
                    return;
                }
                else
                {
                    await UnselectLawyerAsContact(oldContact);
                }
            }

            newContact.IsEmegencyContact = true;
            // UpdateAsync changes the stored row with the same primary key and does not insert, so
            // a lawyer never stored is not added.
            await database.UpdateAsync(newContact);
        }

        public async Task UnselectLawyerAsContact(Lawyer oldContact)
        {

            // The flag is cleared on the caller's own instance before it is written, so that
            // object reflects the change too.
            oldContact.IsEmegencyContact = false;
            await database.UpdateAsync(oldContact);
        }

        public Task<Lawyer> GetContactLawyer()
        {
            // Null when no lawyer is flagged; if several rows carry the flag, only the first found
            // is returned.
            return database.Table<Lawyer>().Where(i => i.IsEmegencyContact == true).FirstOrDefaultAsync();
        }
        #endregion

        #region OfflineText
        public async Task<string> GetOfflineText(string key, string language)
        {
            var res = await database.Table<OfflineText>().Where(i => i.Key == key && i.Language == language).FirstOrDefaultAsync();

            if (res == null)
            {
                // A missing entry and a stored empty value both yield an empty string, so callers
                // cannot tell them apart.
                return "";
            }
            else
            {
                return res.Value;
            }
        }

        public async Task SetOfflineText(string key, string language, string value)
        {
            // Updates the matching row in place when one exists, otherwise inserts one, keeping a
            // single row per key and language.
            var res = await database.Table<OfflineText>().Where(i => i.Key == key && i.Language == language).FirstOrDefaultAsync();

            if (res == null)
            {
                OfflineText newText = new OfflineText() { Key = key, Language = language, Value = value };
                await database.InsertAsync(newText);
            }
            else
            {
                res.Value = value;
                await database.UpdateAsync(res);
            }
        }
        #endregion

        #region AuthorityName
        public async Task<List<string>> GetAuthorityNames()
        {
            var authorityNames = new List<string>();
            // Matched by key alone across all languages, in no set order; includes rows written by
            // SetAuthorityNames and any AuthorityName rows added later through SetOfflineText.
            var res = await database.Table<OfflineText>().Where(i => i.Key == "AuthorityName").ToListAsync();

            if (res != null)
            {
                foreach (var authorityName in res)
                {
                    authorityNames.Add(authorityName.Value);
                }
            }

            return authorityNames;
        }

        /// <summary>
        /// Removes every AuthorityName row in all languages, then stores each name as its own row
        /// with Language left unset; an empty list leaves no names. The key literal in the DELETE
        /// must match the inserts and GetAuthorityNames.
        /// </summary>
        public async Task SetAuthorityNames(List<string> listOfNames)
        {
            //first delete old list
            await database.QueryAsync<OfflineText>("DELETE FROM [OfflineText] WHERE Key = 'AuthorityName'");
            var listOfOfflineTexts = new List<OfflineText>();
            foreach (var name in listOfNames)
            {
                listOfOfflineTexts.Add(new OfflineText() { Key = "AuthorityName", Value = name });
            }

            //insert new list
            await database.InsertAllAsync(listOfOfflineTexts);
        }
        #endregion

        #region Instruction_Role
        /// <summary>
        /// Only rows under the given language are deleted, but roles are inserted with whatever
        /// Language they carry, so it should equal the argument for a later update to replace them.
        /// </summary>
        public async Task UpdateRoleList(List<InstructionRoleLocal> roles, string language)
        {
            await CleanRoleList(language);
            await database.InsertAllAsync(roles);
        }

        public Task<List<InstructionRoleLocal>> GetRoleList(string language)
        {
            return database.Table<InstructionRoleLocal>().Where(i => i.Language == language).ToListAsync();
        }

        public async Task CleanRoleList(string language)
        {
            // The ? placeholders bind the arguments as parameters rather than splicing them into
            // the SQL text.
            await database.QueryAsync<InstructionRoleLocal>("DELETE FROM [InstructionRoleLocal] WHERE Language = ?", language);
        }
        #endregion

        #region Local Instruction
        /// <summary>
        /// Scoped by parent id and language; inserted rows should carry those two values, or
        /// GetLocalInstructionList won't find them and the next update won't remove them.
        /// </summary>
        public async Task UpdateLocalInstructionList(List<InstructionLocal> instructions, string parentId, string language)
        {
            await CleanLocalInstructionList(parentId, language);
            await database.InsertAllAsync(instructions);
        }
        public async Task<bool> HasLocalInstructionContent(string parentId, string language)
        {
            // Fetches at most the first matching row and reports whether one was found.
            var res = await database.Table<InstructionLocal>().Where(i => i.ParentSitecoreId == parentId && i.Language == language).FirstOrDefaultAsync();
            if (res == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public Task<List<InstructionLocal>> GetLocalInstructionList(string parentId, string language)
        {
            return database.Table<InstructionLocal>().Where(i => i.ParentSitecoreId == parentId && i.Language == language).ToListAsync();
        }

        public async Task CleanLocalInstructionList(string parentId, string language)
        {
            await database.QueryAsync<InstructionLocal>("DELETE FROM [InstructionLocal] WHERE ParentSitecoreId = ? AND Language = ?", parentId, language);
        }
        #endregion

        #region Instructions (storage)
        /// <summary>
        /// Checks if an instruction is downloaded
        /// </summary>
        public async Task<bool> CheckInstruction(string sitecoreId, string language)
        {
            var res = await database.Table<StorageInstructions>().Where(i => i.SitecoreId == sitecoreId && i.Language == language).FirstOrDefaultAsync();
            if (res == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Stores an Instruction as downloaded
        /// </summary>
        public async Task SaveInstruction(string sitecoreId, string language)
        {
            // Inserts without checking for an existing marker, so saving the same id and language
            // twice stores two rows.
            var si = new StorageInstructions() { SitecoreId = sitecoreId, Language = language };
            await database.InsertAsync(si);
        }

        /// <summary>
        /// Removes an Instruction from the downloaded ones
        /// </summary>
        public async Task RemoveInstruction(string sitecoreId, string language)
        {
            // Deletes only the first matching marker; after duplicate saves, CheckInstruction
            // stays true until each is removed.
            var res = await database.Table<StorageInstructions>().Where(i => i.SitecoreId == sitecoreId && i.Language == language).FirstOrDefaultAsync();
            if (res != null)
            {
                await database.DeleteAsync(res);
            }
        }

        /// <summary>
        /// Removes all downloaded instructions in a language
        /// </summary>
        public async Task CleanInstructionList(string language)
        {
            // Clears download markers only; InstructionLocal rows are untouched.
            await database.QueryAsync<StorageInstructions>("DELETE FROM [StorageInstructions] WHERE Language = ?", language);
        }
        #endregion

        #region MostImportantRule

        /// <summary>
        /// Only rules stored in the given language count as content.
        /// </summary>
        public async Task<bool> HasMostImportantRuleContent(string language)
        {
            var res = await database.Table<MostImportantRuleLocal>().Where(i => i.Language == language).FirstOrDefaultAsync();
            if (res == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The clean step deletes rules in every language, so afterwards only languages present in
        /// the passed list have rules; Has and Get for others return false and an empty list.
        /// </summary>
        public async Task UpdateMostImportantRuleList(List<MostImportantRuleLocal> rules)
        {
            await CleanMostImportantRuleList();
            await database.InsertAllAsync(rules);
        }

        public Task<List<MostImportantRuleLocal>> GetMostImportantRuleList(string language)
        {
            return database.Table<MostImportantRuleLocal>().Where(i => i.Language == language).ToListAsync();
        }

        public async Task CleanMostImportantRuleList()
        {
            await database.QueryAsync<MostImportantRuleLocal>("DELETE FROM [MostImportantRuleLocal]");
        }
        #endregion

        #region Guideline Section

        /// <summary>
        /// Scoped by language and user together, so one user's sections in one language are
        /// replaced without touching others; the inserted sections should carry both values.
        /// </summary>
        public async Task UpdateGuidelineSectionList(List<GuidelineSectionLocal> sections, string language, string user)
        {
            await CleanGuidelineSectionList(language,user);
            await database.InsertAllAsync(sections);
        }

        public Task<List<GuidelineSectionLocal>> GetGuidelineSectionList(string language, string user)
        {
            return database.Table<GuidelineSectionLocal>().Where(i => i.Language == language && i.User == user).ToListAsync();
        }

        public async Task CleanGuidelineSectionList(string language, string user)
        {
            await database.QueryAsync<GuidelineSectionLocal>("DELETE FROM [GuidelineSectionLocal] WHERE Language = ? AND User = ?", language, user);
        }
        #endregion

        #region Local Authorities
        /// <summary>
        /// Deletes all rows for the parent id and language, then inserts the single passed object,
        /// whose ParentSitecoreId and Language are not set here and must already equal the
        /// arguments.
        /// </summary>
        public async Task UpdateLocalAuthoritiesList(AuthoritiesLocal authorities, string parentId, string language)
        {
            await CleanLocalAuthoritiesList(parentId, language);
            await database.InsertAsync(authorities);
        }
        public async Task<bool> HasLocalAuthoritiesContent(string parentId, string language)
        {
            var res = await database.Table<AuthoritiesLocal>().Where(i => i.ParentSitecoreId == parentId && i.Language == language).FirstOrDefaultAsync();
            if (res == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public Task<AuthoritiesLocal> GetLocalAuthoritiesList(string parentId, string language)
        {
            // Returns one row, the first match, or null when nothing is stored; no list is built
            // here.
            return database.Table<AuthoritiesLocal>().Where(i => i.ParentSitecoreId == parentId && i.Language == language).FirstOrDefaultAsync();
        }

        public async Task CleanLocalAuthoritiesList(string parentId, string language)
        {
            await database.QueryAsync<AuthoritiesLocal>("DELETE FROM [AuthoritiesLocal] WHERE ParentSitecoreId = ? AND Language = ?", parentId, language);
        }
        #endregion
    }
}
