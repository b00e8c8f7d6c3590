using System;
using System.IO;
using PhoneHost;
using Plugin.Connectivity;

namespace RalroRex.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in, as the README's start command does, with a data folder
    /// of its own, and takes it to the usual places.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected const string Account = "jane.doe@client.example";
        protected const string AccountPassword = "Dawn-Raid-2026";

        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ralrorex-phone-" + Guid.NewGuid());
        protected Phone Phone;

        protected PhoneTest()
        {
            CrossConnectivity.Current.IsConnected = true;
        }

        /// <summary>Starts the app, or starts it again as after the phone closed it.</summary>
        protected Phone Start()
        {
            Phone = Phone.Start(DataFolder);
            return Phone;
        }

        protected void StartAsGuest(string country = "Germany", int language = 0)
        {
            Start();
            Phone.Tap("Continue as Guest");
            Phone.Tap("Accept");
            ChooseSettings(country, language);
        }

        protected void StartAsAccount(string country = "Germany", int language = 0)
        {
            Start();
            Phone.Tap("Login with your");
            Phone.Tap("Accept");
            Phone.Type("Email", Account);
            Phone.Type("Password", AccountPassword);
            Phone.Tap("Login");
            ChooseSettings(country, language);
        }

        protected void ChooseSettings(string country, int language)
        {
            Phone.Tap("Choose your country");
            Phone.Tap("row: " + country);
            Phone.Pick("Choose your language", language);
            Phone.Tap("Continue");
        }

        public void Dispose()
        {
            CrossConnectivity.Current.IsConnected = true;
        }
    }
}
