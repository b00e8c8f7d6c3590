/*
 * Reads single text fields of one fixed Sitecore app-texts item in a given language. Each public
 * method names a field and calls the shared GetText, which OtherSettings also uses.
 */
using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class DynamicTexts
    {
        /// <summary>
        /// Sitecore ID of the item holding the app's texts, one field per text.
        /// </summary>
        private const string _APPTEXTSID = "7996E84C-E41C-4BF0-8ABE-CA246A6E2E35";

        public Task<string> GetHomePageText(string language)
        {
            return GetText("HomePageText", language);
        }

        public Task<string> GetPannicButtonText(string language)
        {
            return GetText("PannicButtonText", language);
        }

        public Task<string> GetGuidelinesSubheaderForGuestText(string language)
        {
            return GetText("GuidelinesSubheaderForGuestText", language);
        }

        /// <summary>
        /// One field of the app texts item, or "" when it can't be read.
        /// </summary>
        internal async Task<string> GetText(string fieldName, string language)
        {
            try
            {
                var readTextsRequest = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(_APPTEXTSID)
                    .AddFieldsToRead(fieldName)
                    .Language(language)
                    .Build();

                var texts = await SitecoreSession.Session.ReadItemAsync(readTextsRequest);

                // The requested field name is both the only field read and the one returned.
                // texts[0] throws when the read returns no item, and the catch turns that into "".
                return texts[0][fieldName].RawValue;
            }
            catch
            {
                return "";
            }
        }
    }
}
