/*
 * Builds the account pages' web addresses by appending a fixed path to Constants._CyroTroWebsite.
 * The request-access link is read from the CMS texts item through DynamicTexts.GetText.
 */
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class OtherSettings
    {
        /// <summary>
        /// These paths are joined to the base address with no separator added, so that base must
        /// end in "/" to give valid addresses.
        /// </summary>
        private const string _FORGOTPASSWORDPATH = "account/forgotten-password";
        private const string _VERIFYACCOUNTPATH = "account/verify";
        private const string _UPGRADEACCOUNTPATH = "account/upgrade";
        private const string _MANAGEACCOUNTPATH = "account/manage";

        public string GetForgotPasswordUrl()
        {
            return Constants._CyroTroWebsite + _FORGOTPASSWORDPATH;
        }

        public string GetVerifyYourAccountLink()
        {
            return Constants._CyroTroWebsite + _VERIFYACCOUNTPATH;
        }

        public string UpgradeYourAccountLink()
        {
            return Constants._CyroTroWebsite + _UPGRADEACCOUNTPATH;
        }

        public string GetManageYourAccount()
        {
            return Constants._CyroTroWebsite + _MANAGEACCOUNTPATH;
        }

        /// <summary>
        /// The page where a guest asks for an account, from the CMS; "" when it can't be read.
        /// </summary>
        public Task<string> GetRequestAccessLink(string language)
        {
            return new DynamicTexts().GetText("RequestAccessLink", language);
        }
    }
}
