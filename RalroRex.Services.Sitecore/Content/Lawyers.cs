/*
 * Builds the lawyer list for a country. The country item's CountryLawyers field is read in the
 * requested language and split into item IDs, and each ID is read as a lawyer item.
 * GenerateLawyerModel turns each lawyer item into a SitecoreLawyerModel, passing the picture
 * through MethodExtension.GetMediaUrl and resolving the office reference to its name through
 * GetOfficeName. All reads go through the shared SitecoreSession.Session. A lawyer whose read or
 * mapping throws is left out, and any other failure returns the list gathered so far.
 */
using RalroRex.Services.Sitecore.Content.Models;
using Sitecore.MobileSDK.API;
using Sitecore.MobileSDK.API.Items;
using Sitecore.MobileSDK.API.Request;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Content
{
    public class Lawyers
    {
        public async Task<List<SitecoreLawyerModel>> GetCountryLawyers(string CountryId, string language)
        {
            var ListOfLawyers = new List<SitecoreLawyerModel>();

            try
            {
                var readCountryItemRequest = ItemSSCRequestBuilder
                      .ReadItemsRequestWithId(CountryId)
                      .AddFieldsToRead("CountryLawyers")
                      .Language(language)
                      .Build();

                var countryResponse = await SitecoreSession.Session.ReadItemAsync(readCountryItemRequest);

                if (countryResponse != null)
                {
                    // The field holds braced IDs joined by '|': "{A}|{B}" becomes "A|B" and then
                    // ["A", "B"]; an empty field splits into one empty ID.
                    var lawyers = countryResponse[0]["CountryLawyers"].RawValue.Replace("{", "").Replace("}", "").Split('|');

                    foreach (var lawyer in lawyers)
                    {
                        // Per-lawyer catch: one bad ID skips only that lawyer and the loop goes
                        // on.
                        try
                        {
                            // Unlike the country and office reads, this request sets no language.
                            var readLawyerById = ItemSSCRequestBuilder
                                        .ReadItemsRequestWithId(lawyer)
                                        .AddFieldsToRead("ItemID", "Picture", "DisplayName1", "Role", "Phone", "Email", "OfficeName")
                                        .Build();

                            var lawyerItem = await SitecoreSession.Session.ReadItemAsync(readLawyerById);

                            if (lawyerItem != null)
                                ListOfLawyers.Add(await GenerateLawyerModel(lawyerItem,language));
                        }
                        catch
                        {

                        }
                    }
                }

                return ListOfLawyers;
            }
            catch
            {
                return ListOfLawyers;
            }

        }
        private async Task<SitecoreLawyerModel> GenerateLawyerModel(ScItemsResponse item , string language)
        {
            var lawyer = new SitecoreLawyerModel
            {
                SitecoreId = item[0]["ItemID"].RawValue,
                DisplayName = item[0]["DisplayName1"].RawValue,
                Role = item[0]["Role"].RawValue,
                Phone = item[0]["Phone"].RawValue,
                Email = item[0]["Email"].RawValue,
                ImageUrl = await new MethodExtension().GetMediaUrl(item[0]["Picture"].RawValue),
                Office = await GetOfficeName(item[0]["OfficeName"].RawValue,language)
            };
            return lawyer;
        }
        /// <summary>
        /// Returns the office item's OfficeName in the given language, or an empty string when the
        /// response is null, the field value is null or the read throws.
        /// </summary>
        private async Task<string> GetOfficeName(string officeId,string language)
        {
            try
            {

                var readOfficeByIdRequest = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(officeId)
                    .AddFieldsToRead("OfficeName")
                    .Language(language)
                    .Build();

                var response = await SitecoreSession.Session.ReadItemAsync(readOfficeByIdRequest);

                if(response != null)
                {
                    var office = response[0]["OfficeName"].RawValue;

                    if (office != null)
                        return office;
                }

                return "";

            }
            catch
            {
                return "";
            }
           
        }
    }
}
