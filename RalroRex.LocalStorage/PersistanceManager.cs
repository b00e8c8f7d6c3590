/*
 * Every getter opens a new account store, takes the first account for its service id and reads one
 * or more properties. Any exception becomes a fallback value, which is null, "" or an empty
 * dictionary depending on the method. SetLogin, SetSettings and SetContactSettings delete the
 * first account of their service and save a fresh one with every key filled. The single-field
 * setters instead edit the existing settings account in place, so they only take effect after
 * SetSettings has created it. CleanAllData runs the three private deletions and touches nothing
 * else.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Auth;

namespace RalroRex.LocalStorage
{
    /// <summary>
    /// Persists login, settings and contact profile in the platform secure account store, one
    /// account per service id.
    /// </summary>
    public class PersistanceManager
    {
        /// <summary>
        /// Service ids and property keys are the stored names; changing one orphans values already
        /// saved on devices.
        /// </summary>
        private const string _LOGIN_ID = "RalroRexLogin";
        /// <summary>
        /// SetLogin is the only method that writes these two keys, and GetUser and GetPassword read
        /// them. Both values are stored as passed in, with no transformation in this class.
        /// </summary>
        private const string _USERKEY = "UserEmail";
        private const string _PASSKEY = "Password";

        /// <summary>
        /// SetSettings writes all ten settings keys at once. SetPhone, SetLanguage,
        /// SetSelectedAuthority, SetDefaultEmail and SetDefaultPhone each replace only their own
        /// keys inside that account.
        /// </summary>
        private const string _SETTINGS_ID = "RalroRexSettings";
        private const string _COUNTRYNAME = "CountryName";
        private const string _COUNTRYDISPLAYNAME = "CountryDisplayName";
        private const string _COUNTRYID = "CountryId";
        private const string _LANGUAGENAME = "LanguageName";
        private const string _LANGUAGEID = "LanguageId";
        private const string _PHONEPREFIX = "PhonePrefix";
        private const string _PHONENUMBER = "PhoneNumber";
        private const string _DEFAULTEMAIL = "DefaultEmail";
        private const string _DEFAULTPHONE = "DefaultPhone";
        private const string _SELECTEDAUTHORITY = "SelectedAuthority";

        /// <summary>
        /// SetContactSettings writes all nine contact keys. GetContactDetails returns them under
        /// shorter dictionary names, so the value stored as "ContactFirstName" comes back under
        /// "FirstName".
        /// </summary>
        private const string _CONTACT_ID = "RalroRexContact";
        private const string _FIRSTNAME = "ContactFirstName";
        private const string _LASTNAME = "ContactLastName";
        private const string _NAME = "ContactName";
        private const string _ORGANISATION = "ContactOrga";
        private const string _JOBTITLE = "ContactJob";
        private const string _ROLE = "ContactRole";
        private const string _GEOLOCATION = "ContactGeo";
        private const string _INDUSTRYSECTOR = "ContactIndustrySector";
        private const string _BESTATTALDAREN = "ContactBestAtTALDAREN";

        #region GET
        /// <summary>
        /// Callers cannot tell a missing login from a failed read, because both return null.
        /// </summary>
        public static string GetUser()
        {
            try
            {
                // Any store failure is swallowed and reported as null, the same as having no
                // login.
                var a = AccountStore.Create().FindAccountsForService(_LOGIN_ID).FirstOrDefault();
                // Properties indexer throws when the key is missing, which the catch turns into
                // null.
                return a?.Properties[_USERKEY];
            }
            catch { return null; }
        }

        /// <summary>
        /// Uses the same lookup and null fallback as GetUser, so both values come from whichever
        /// login account is found first.
        /// </summary>
        public static string GetPassword()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_LOGIN_ID).FirstOrDefault();
                return a?.Properties[_PASSKEY];
            }
            catch { return null; }
        }

        /// <summary>
        /// The same pattern is used by the settings getters below: a missing account gives null
        /// through ?., and a missing key makes the indexer throw, which the catch also turns into
        /// null.
        /// </summary>
        public static string GetCountryName()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_COUNTRYNAME];
            }
            catch { return null; }
        }

        public static string GetCountryDisplayName()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                // Null means no settings account; otherwise a value is returned, "" if the stored
                // value is null.
                if (a == null)
                {
                    return null;
                }
                // The ?? only covers a key that is present with a null value. A key that is absent
                // throws and the catch returns null, so "" means the key exists but holds null.
                return a.Properties[_COUNTRYDISPLAYNAME] ?? "";
            }
            catch { return null; }
        }

        public static string GetCountryId()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_COUNTRYID];
            }
            catch { return null; }
        }

        public static string GetLanguageName()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_LANGUAGENAME];
            }
            catch { return null; }
        }

        /// <summary>
        /// SetPhone updates the prefix and the number together, so these two getters reflect the
        /// same call.
        /// </summary>
        public static string GetPhonePrefix()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_PHONEPREFIX];
            }
            catch { return null; }
        }

        public static string GetPhoneNumber()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_PHONENUMBER];
            }
            catch { return null; }
        }

        public static string GetDefaultEmail()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_DEFAULTEMAIL];
            }
            catch { return null; }
        }

        public static string GetDefaultPhone()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                return a?.Properties[_DEFAULTPHONE];
            }
            catch { return null; }
        }

        /// <summary>
        /// SetSettings seeds this key with an empty string, so "" covers three cases: no authority
        /// chosen yet, no settings account, or a failed read.
        /// </summary>
        public static string GetSelectedAuthority()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
                // Returns empty string, never null, both when nothing is stored and on failure.
                return a?.Properties[_SELECTEDAUTHORITY] ?? string.Empty;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// A missing _NAME key throws and reaches the catch, so it returns "" rather than null.
        /// </summary>
        public static string GetName()
        {
            try
            {
                var a = AccountStore.Create().FindAccountsForService(_CONTACT_ID).FirstOrDefault();
                // Failure returns "", but a missing account still returns null.
                return a?.Properties[_NAME];
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns an empty dictionary when no profile is stored or reading fails; otherwise all
        /// nine keys are present.
        /// </summary>
        public static Dictionary<string,string> GetContactDetails()
        {
            try
            {
                // The dictionary is created inside the try, so the early return and the catch both
                // hand back an empty dictionary.
                Dictionary<string, string> contactDetails = new Dictionary<string, string>();
                var a = AccountStore.Create().FindAccountsForService(_CONTACT_ID).FirstOrDefault();
                if (a == null)
                {
                    return contactDetails;
                }
                // Each indexer throws if its key is absent. For example, an account without _ROLE
                // makes the catch discard the partly filled dictionary and return an empty one, so
                // callers get all nine entries or none.
                contactDetails.Add("FirstName", a.Properties[_FIRSTNAME] ?? "");
                contactDetails.Add("LastName", a.Properties[_LASTNAME] ?? "");
                contactDetails.Add("Name", a.Properties[_NAME] ?? "");
                contactDetails.Add("Organisation", a.Properties[_ORGANISATION] ?? "");
                contactDetails.Add("JobTitle", a.Properties[_JOBTITLE] ?? "");
                contactDetails.Add("Role", a.Properties[_ROLE] ?? "");
                contactDetails.Add("GeoLocation", a.Properties[_GEOLOCATION] ?? "");
                contactDetails.Add("IndustrySector", a.Properties[_INDUSTRYSECTOR] ?? "");
                contactDetails.Add("BestAtTALDAREN", a.Properties[_BESTATTALDAREN] ?? "");
                return contactDetails;
            }
            catch { return new Dictionary<string, string>(); }
        }
        #endregion

        #region SET
        /// <summary>
        /// Only edits an existing settings account; before SetSettings has run this does nothing.
        /// </summary>
        public static void SetPhone(string newPhoneNumber, string newPhonePrefix)
        {
            // The account is edited in memory and then written back under the settings service
            // with a separately created store instance.
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();

            if (a != null)
            {
                // Remove before Add because Add throws on an existing key.
                a.Properties.Remove(_PHONENUMBER);
                // Remove on a key that was never set just returns false, so the Remove-then-Add
                // pair also works for keys missing from older accounts.
                a.Properties.Add(_PHONENUMBER, newPhoneNumber);
                a.Properties.Remove(_PHONEPREFIX);
                a.Properties.Add(_PHONEPREFIX, newPhonePrefix);
                AccountStore.Create().Save(a, _SETTINGS_ID);
            }
        }

        /// <summary>
        /// The language name and id are replaced in one save, so they cannot drift apart through
        /// this method. Like SetPhone, it does nothing before SetSettings.
        /// </summary>
        public static void SetLanguage(string languageName, string languageId)
        {
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();

            if (a != null)
            {
                a.Properties.Remove(_LANGUAGENAME);
                a.Properties.Add(_LANGUAGENAME, languageName);
                a.Properties.Remove(_LANGUAGEID);
                a.Properties.Add(_LANGUAGEID, languageId);
                AccountStore.Create().Save(a, _SETTINGS_ID);         
            }
        }

        /// <summary>
        /// Only this setter and SetSettings write the selected authority; SetSettings resets it to
        /// empty.
        /// </summary>
        public static void SetSelectedAuthority(string authorityId)
        {
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();

            if (a != null)
            {
                a.Properties.Remove(_SELECTEDAUTHORITY);
                a.Properties.Add(_SELECTEDAUTHORITY, authorityId);
                AccountStore.Create().Save(a, _SETTINGS_ID);
            }
        }
        #endregion

        #region SET & DELETE
        /// <summary>
        /// Replaces any stored login so only one login account exists.
        /// </summary>
        public static void SetLogin(string Username, string Password)
        {
            CleanLogin();
            // The new account carries only the two properties; no username is set on it.
            var a = new Account();
            a.Properties.Add(_USERKEY, Username);
            a.Properties.Add(_PASSKEY, Password);
            AccountStore.Create().Save(a, _LOGIN_ID);
        }

        #region Settings
        /// <summary>
        /// Recreates the whole settings account and resets the selected authority to empty.
        /// </summary>
        public static void SetSettings(string CountryName, string CountryDisplayName, string CountryId, string LanguageName, string LanguageId, string PhonePrefix, string PhoneNumber, string DefaultEmail, string DefaultPhone)
        {
            // The old settings are deleted before the new account is saved. If Save throws, the
            // device is left with no settings account, and the single-field setters then become
            // no-ops.
            CleanSettings();
            var a = new Account();
            a.Properties.Add(_COUNTRYNAME, CountryName);
            a.Properties.Add(_COUNTRYDISPLAYNAME, CountryDisplayName);
            a.Properties.Add(_COUNTRYID, CountryId);
            a.Properties.Add(_LANGUAGENAME, LanguageName);
            a.Properties.Add(_LANGUAGEID, LanguageId);
            a.Properties.Add(_PHONEPREFIX, PhonePrefix);
            a.Properties.Add(_PHONENUMBER, PhoneNumber);
            a.Properties.Add(_DEFAULTEMAIL, DefaultEmail);
            a.Properties.Add(_DEFAULTPHONE, DefaultPhone);
            // Seeding the key keeps it present, so GetSelectedAuthority finds it until
            // SetSelectedAuthority replaces it.
            a.Properties.Add(_SELECTEDAUTHORITY, string.Empty);
            AccountStore.Create().Save(a, _SETTINGS_ID);
        }

        /// <summary>
        /// Recreates the contact profile; every field is overwritten.
        /// </summary>
        public static void SetContactSettings(string FirstName, string LastName, string Name, string Organisation, string JobTitle,
            string Role, string GeoLocation, string IndustrySector, string BestAtTALDAREN)
        {
            // As with SetSettings, the old profile is removed first. Passing null for a field
            // stores null, which GetContactDetails later reports as "".
            CleanContactSettings();
            var a = new Account();
            a.Properties.Add(_FIRSTNAME, FirstName);
            a.Properties.Add(_LASTNAME, LastName);
            a.Properties.Add(_NAME, Name);
            a.Properties.Add(_ORGANISATION, Organisation);
            a.Properties.Add(_JOBTITLE, JobTitle);
            a.Properties.Add(_ROLE, Role);
            a.Properties.Add(_GEOLOCATION, GeoLocation);
            a.Properties.Add(_INDUSTRYSECTOR, IndustrySector);
            a.Properties.Add(_BESTATTALDAREN, BestAtTALDAREN);
            AccountStore.Create().Save(a, _CONTACT_ID);
        }
        #endregion

        /// <summary>
        /// Edits the default email in place and does nothing when no settings account exists yet.
        /// </summary>
        public static void SetDefaultEmail(string newEmail)
        {
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();

            if (a != null)
            {
                a.Properties.Remove(_DEFAULTEMAIL);
                a.Properties.Add(_DEFAULTEMAIL, newEmail);
                AccountStore.Create().Save(a, _SETTINGS_ID);
            }
        }

        /// <summary>
        /// Follows the same in-place Remove-then-Add as SetDefaultEmail, touching only the default
        /// phone key.
        /// </summary>
        public static void SetDefaultPhone(string newPhone)
        {
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();

            if (a != null)
            {
                a.Properties.Remove(_DEFAULTPHONE);
                a.Properties.Add(_DEFAULTPHONE, newPhone);
                AccountStore.Create().Save(a, _SETTINGS_ID);
            }
        }

        /// <summary>
        /// Clears login, settings and contact profile, but not the SQLite cache.
        /// </summary>
        public static void CleanAllData()
        {
            // The three deletions are independent of each other, so their order does not matter.
            // Each one removes the first account found under its service.
            CleanLogin();
            CleanSettings();
            CleanContactSettings();
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Called by SetLogin before it saves and by CleanAllData.
        /// </summary>
        private static void CleanLogin()
        {
            var a = AccountStore.Create().FindAccountsForService(_LOGIN_ID).FirstOrDefault();
            if (a != null)
            {
                // Deletes only the first account found for the service; any others remain.
                AccountStore.Create().Delete(a, _LOGIN_ID);
            }
        }

        private static void CleanSettings()
        {

            // Follows the same first-account-only rule as CleanLogin. It is called by SetSettings
            // and CleanAllData.
            var a = AccountStore.Create().FindAccountsForService(_SETTINGS_ID).FirstOrDefault();
            if (a != null)
            {
                AccountStore.Create().Delete(a, _SETTINGS_ID);
            }

        }

        private static void CleanContactSettings()
        {

            // Called by SetContactSettings and CleanAllData. After it runs, GetContactDetails
            // returns an empty dictionary and GetName returns null.
            var a = AccountStore.Create().FindAccountsForService(_CONTACT_ID).FirstOrDefault();
            if (a != null)
            {
                AccountStore.Create().Delete(a, _CONTACT_ID);
            }

        }
        #endregion
    }
}
