// Stand-in for Xamarin.Auth's AccountStore: the phone's secure account store, kept as a JSON file
// in the app's data folder so that a stored login survives a restart. Only the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// One account per service id (the app's accounts have no user name, so a save replaces the
    /// service's account, as the platform store does).
    /// </summary>
    public class AccountStore
    {
        /// <summary>The store's file; the phone platform points it into the app's data folder.</summary>
        public static string FilePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroRex", "accounts.json");

        public static AccountStore Create()
        {
            return new AccountStore();
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            if (Load().TryGetValue(serviceId, out var properties))
            {
                var account = new Account();
                foreach (var property in properties)
                {
                    account.Properties.Add(property.Key, property.Value);
                }
                yield return account;
            }
        }

        public void Save(Account account, string serviceId)
        {
            var accounts = Load();
            accounts[serviceId] = new Dictionary<string, string>(account.Properties);
            Write(accounts);
        }

        public void Delete(Account account, string serviceId)
        {
            var accounts = Load();
            if (accounts.Remove(serviceId))
            {
                Write(accounts);
            }
        }

        static Dictionary<string, Dictionary<string, string>> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, Dictionary<string, string>>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath))
                ?? new Dictionary<string, Dictionary<string, string>>();
        }

        static void Write(Dictionary<string, Dictionary<string, string>> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(accounts));
        }
    }
}
