/*
 * Fetches the title and HTML content of the terms and conditions or the privacy policy, two fixed
 * Sitecore items, through the shared GetLegalText.
 */
using RalroRex.Services.Sitecore.Settings.Models;
using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class LegalInformation
    {
        private const string _TERMSANDCONDITIONSID = "DF030CF4-E4E1-4F76-82CC-70835F767129";
        private const string _PRIVACYPOLICYID = "69E3243F-542F-42FA-9E27-B98A785F748F";

        public Task<LegalInformationModel> GetTermsAndConditions(string language)
        {
            return GetLegalText(_TERMSANDCONDITIONSID, language);
        }

        public Task<LegalInformationModel> GetPrivacyPolicy(string language)
        {
            return GetLegalText(_PRIVACYPOLICYID, language);
        }

        /// <summary>
        /// A null language reads the default one.
        /// </summary>
        private async Task<LegalInformationModel> GetLegalText(string itemId, string language)
        {
            // Both texts start as "", so a failed read gives empty strings rather than nulls.
            var legalText = new LegalInformationModel { Title = "", Content = "" };
            try
            {
                var requestBuilder = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(itemId)
                    .AddFieldsToRead("Title", "Content");

                if (language != null)
                    requestBuilder.Language(language);

                var response = await SitecoreSession.Session.ReadItemAsync(requestBuilder.Build());

                // When nothing was read, response[0] throws before either assignment, and both
                // texts stay empty.
                legalText.Title = response[0]["Title"].RawValue;
                legalText.Content = response[0]["Content"].RawValue;
            }
            catch
            {
                //Return empty texts
            }

            return legalText;
        }
    }
}
