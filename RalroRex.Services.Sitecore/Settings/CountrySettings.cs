/*
 * Reads one country item's display name, default email, default phone and language list from
 * Sitecore. The CountryLanguages field holds braced language item ids joined by '|'. Each id is
 * read with its own request and added with its ID and display name, in the field's order. Whatever
 * was read before a failure is kept and returned.
 */
using RalroRex.Services.Sitecore.Settings.Models;
using Sitecore.MobileSDK.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class CountrySettings
    {
        /// <summary>
        /// The country's display name, default contacts and languages (each a culture name).
        /// </summary>
        public async Task<CountrySettingsModel> GetCountrySettings(string countryId)
        {
            // LanguagesList starts empty, so callers get a list rather than null even when the
            // first read fails.
            var settings = new CountrySettingsModel { LanguagesList = new List<LanguageModel>() };
            try
            {
                var readCountryRequest = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(countryId)
                    .AddFieldsToRead("CountryDisplayName", "CountryDefaultEmailTo", "CountryDefaultPhone", "CountryLanguages")
                    .Build();

                var country = await SitecoreSession.Session.ReadItemAsync(readCountryRequest);

                // country[0] throws when the id matches no item. The catch then returns the model
                // with null strings and no languages.
                settings.CountryDisplayName = country[0]["CountryDisplayName"].RawValue;
                settings.CountryDefaultEmailTo = country[0]["CountryDefaultEmailTo"].RawValue;
                settings.CountryDefaultPhone = country[0]["CountryDefaultPhone"].RawValue;

                // For example, "{A}|{B}" gives the ids "A" and "B", read one after the other.
                foreach (var languageId in country[0]["CountryLanguages"].RawValue.Replace("{", "").Replace("}", "").Split('|'))
                {
                    var readLanguageRequest = ItemSSCRequestBuilder
                        .ReadItemsRequestWithId(languageId)
                        .AddFieldsToRead("ItemID")
                        .Build();

                    var language = await SitecoreSession.Session.ReadItemAsync(readLanguageRequest);

                    // A language id that reads no item is skipped, so the list can hold fewer
                    // languages than the field names.
                    if (language.ResultCount > 0)
                    {
                        settings.LanguagesList.Add(new LanguageModel
                        {
                            SitecoreId = language[0]["ItemID"].RawValue,
                            LanguageName = language[0].DisplayName
                        });
                    }
                }
            }
            catch
            {
                //Return what was read so far
            }

            return settings;
        }
    }
}
