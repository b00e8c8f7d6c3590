using System;
using RalroRex.LocalStorage;
using Xamarin.Forms;

namespace RalroRex.Models.Email
{
    /// <summary>
    /// Hands emails to the phone's mail app as mailto: links.
    /// </summary>
    public class EmailGenerator
    {
        private const string _SUPPORTEMAIL = "dawnraid.support@taldaren.example";

        public string CanNotSendEmailMessage
        {
            get { return "The email could not be created. Please check that an email account is set up on this phone."; }
        }

        /// <summary>
        /// The alert to the country's default address: who sends it, from which country, and the
        /// phone number to call back.
        /// </summary>
        public bool SendDawnRaidEmail()
        {
            var name = PersistanceManager.GetName();
            var sender = string.IsNullOrEmpty(name) ? "Guest user" : name + " (" + PersistanceManager.GetUser() + ")";
            var body = "We are facing a dawn raid and need your support.\n\n"
                       + "Sent by: " + sender + "\n"
                       + "Country: " + PersistanceManager.GetCountryDisplayName() + "\n"
                       + "Phone: " + PersistanceManager.GetPhonePrefix() + PersistanceManager.GetPhoneNumber();

            return SendSpecificEmail(PersistanceManager.GetDefaultEmail(), "Dawn raid alert", body);
        }

        public bool SendContactEmail(string address)
        {
            return SendSpecificEmail(address, "", "");
        }

        public bool SendSupportEmail()
        {
            return SendSpecificEmail(_SUPPORTEMAIL, "TALDAREN Dawn Raid Assistant support", "");
        }

        /// <summary>
        /// False when there is no address or the phone can't open the mail app.
        /// </summary>
        public bool SendSpecificEmail(string to, string subject, string body)
        {
            if (string.IsNullOrEmpty(to))
            {
                return false;
            }

            try
            {
                Device.OpenUri(new Uri("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? "") + "&body=" + Uri.EscapeDataString(body ?? "")));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
