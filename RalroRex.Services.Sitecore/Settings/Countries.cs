/*
 * Reads the children of a fixed Sitecore countries folder and returns each one's ID and name,
 * skipping empty and "$name" names. Any failure returns the countries read so far.
 */
using RalroRex.Services.Sitecore.Models;
using Sitecore.MobileSDK.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Settings
{
    public class Countries
    {
        /// <summary>
        /// Sitecore ID of the folder whose children are the countries.
        /// </summary>
        private const string _COUNTRIESFOLDERID = "7C2578D3-4FC6-402A-9BE0-22F8FDE8C8CC";

        public async Task<List<CountryModel>> GetCountryList()
        {
            var countryList = new List<CountryModel>();
            try
            {
                // No language is set on this request, and the method takes none, so the list does
                // not depend on the user's chosen language.
                var readCountriesRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(_COUNTRIESFOLDERID)
                    .AddFieldsToRead("ItemID", "CountryName")
                    .Build();

                var countries = await SitecoreSession.Session.ReadChildrenAsync(readCountriesRequest);

                foreach (var item in countries)
                {
                    if (item["CountryName"].RawValue != string.Empty && item["CountryName"].RawValue != "$name")
                    {
                        countryList.Add(new CountryModel
                        {
                            SitecoreId = item["ItemID"].RawValue,
                            CountryName = item["CountryName"].RawValue
                        });
                    }
                }
            }
            catch
            {
                //Return the countries read so far
            }

            return countryList;
        }
    }
}
