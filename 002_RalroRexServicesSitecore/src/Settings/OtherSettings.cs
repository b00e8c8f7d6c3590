using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class OtherSettings
    {
        private const string _APPTEXTSID = "7996E84C-E41C-4BF0-8ABE-CA246A6E2E35";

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
        public async Task<string> GetRequestAccessLink(string language)
        {
            try
            {
                var readLinkRequest = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(_APPTEXTSID)
                    .AddFieldsToRead("RequestAccessLink")
                    .Language(language)
                    .Build();

                var response = await SitecoreSession.Session.ReadItemAsync(readLinkRequest);

                return response[0]["RequestAccessLink"].RawValue;
            }
            catch
            {
                return "";
            }
        }
    }
}
