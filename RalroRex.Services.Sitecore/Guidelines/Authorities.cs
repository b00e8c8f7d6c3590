/*
 * Loads authorities and their guidelines for a country. Country-specific authorities are the
 * children of the country's entry in the by-country folder, found by matching DisplayName. The
 * fixed _EUCOMISIONID item is added when the country item's CountryDisplayEUGuidelines field is
 * "1". GetAuthorityTitleList returns only titles, whereas GetAuthorityList builds full
 * AuthorityModel objects through GetAuthority. GetAuthority keeps an authority only if it has a
 * guideline section linked to the requested section, and fills its guidelines through
 * GetGuideline. Every request goes through the shared SitecoreSession.Session in the requested
 * language.
 */
using RalroRex.Services.Sitecore.Guidelines.Models;
using Sitecore.MobileSDK.API;
using Sitecore.MobileSDK.API.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Guidelines
{
    public class Authorities
    {
        private const string _EUCOMISIONID = "462A8EE6-AE78-43B0-9269-28089643578C";
        private const string _BYCOUNTRYFOLDERID = "71B35A9D-A4CA-4933-97EC-2B40BC9291AF";

        /// <summary>
        /// Template IDs of the three guideline kinds, written uppercase without braces to match the
        /// normalised TemplateID in GetGuideline.
        /// </summary>
        private const string _COLLAPSINGGUIDELIID = "F5B78B9D-6252-4FFA-9A13-2A4A9854320C";
        private const string _INFORMATIONGUIDELIID = "CB0707B4-F59F-4628-AEFB-09D909CAAABC";
        private const string _SIMPLETEXTGUIDELIID = "062C7CF8-5DB3-4629-8E76-D68613B2EDB1";

        #region Public Methods

        /// <summary>
        /// Returns authority titles: country authorities first, in the order the server returns
        /// them, then the _EUCOMISIONID title when enabled. Titles that are empty or equal to
        /// "$name" are skipped. On an exception the list is returned as built so far, so titles
        /// added earlier stay.
        /// </summary>
        public async Task<List<string>> GetAuthorityTitleList(string countryID, string countryDisplayName, string language)
        {
            var authorityTitleList = new List<string>();
            try
            {
                var readItemRequestByCountry = ItemSSCRequestBuilder
                        .ReadChildrenRequestWithId(_BYCOUNTRYFOLDERID)
                        .AddFieldsToRead("ItemID", "DisplayName")
                        .Language(language)
                        .Build();

                // The country is matched by exact, case-sensitive DisplayName equality, and the
                // first match wins. No match skips the country authorities but still runs the EU
                // check below.
                ISitecoreItem countryElement = (await SitecoreSession.Session.ReadChildrenAsync(readItemRequestByCountry)).Where(x => x.DisplayName == countryDisplayName).FirstOrDefault();

                if (countryElement != null)
                {
                    var readAuthoritiesRequestByCountry = ItemSSCRequestBuilder
                        .ReadChildrenRequestWithId(countryElement.Id)
                        .AddFieldsToRead("ItemID", "AuthorityTitle")
                        .Language(language)
                        .Build();

                    var authoritiesByCountry = await SitecoreSession.Session.ReadChildrenAsync(readAuthoritiesRequestByCountry);

                    foreach (var authority in authoritiesByCountry)
                    {
                        if (authority != null && (authority["AuthorityTitle"].RawValue != string.Empty && authority["AuthorityTitle"].RawValue != "$name"))
                            authorityTitleList.Add(authority["AuthorityTitle"].RawValue);
                    }
                }

                var readCountryRequestById = ItemSSCRequestBuilder
                        .ReadItemsRequestWithId(countryID)
                        .AddFieldsToRead("CountryDisplayEUGuidelines")
                        .Language(language)
                        .Build();

                var countryElementItem = await SitecoreSession.Session.ReadItemAsync(readCountryRequestById);

                // Only the exact raw value "1" adds the EU authority; any other value, including
                // empty, leaves it out.
                if (countryElementItem[0]["CountryDisplayEUGuidelines"].RawValue == "1")
                {
                    var readAuthorityRequestById = ItemSSCRequestBuilder
                        .ReadItemsRequestWithId(_EUCOMISIONID)
                        .AddFieldsToRead("ItemID", "AuthorityTitle")
                        .Language(language)
                        .Build();

                    var itemModel = await SitecoreSession.Session.ReadItemAsync(readAuthorityRequestById);

                    if (itemModel[0] != null && (itemModel[0]["AuthorityTitle"].RawValue != string.Empty && itemModel[0]["AuthorityTitle"].RawValue != "$name"))
                        authorityTitleList.Add(itemModel[0]["AuthorityTitle"].RawValue);
                }
            }
            catch
            {
                //Return empty list
            }

            return authorityTitleList;
        }
        /// <summary>
        /// Returns full authority models: the EU authority first when enabled, then the country
        /// authorities, which is the reverse of the order in GetAuthorityTitleList. Authorities for
        /// which GetAuthority returns null are left out, either because they have no guideline
        /// section for sectionId or because loading them failed. An exception returns the models
        /// gathered so far.
        /// </summary>
        public async Task<List<AuthorityModel>> GetAuthorityList(string countryID, string countryDisplayName, string sectionId, string language)
        {
            var authorityList = new List<AuthorityModel>();

            try
            {

                // Authenticates the shared session before the reads; GetAuthorityTitleList makes
                // no such call.
                await SitecoreSession.Session.AuthenticateAsync();

                var readCountryRequestById = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(countryID)
                    .AddFieldsToRead("CountryDisplayEUGuidelines")
                    .Language(language)
                    .Build();

                var countryElementItem = await SitecoreSession.Session.ReadItemAsync(readCountryRequestById);

                if (countryElementItem[0]["CountryDisplayEUGuidelines"].RawValue == "1")
                {
                    var readAuthorityRequestById = ItemSSCRequestBuilder
                    .ReadItemsRequestWithId(_EUCOMISIONID)
                    .AddFieldsToRead("ItemID", "AuthorityTitle", "AuthorityImage")
                    .Language(language)
                    .Build();

                    var itemModel = await SitecoreSession.Session.ReadItemAsync(readAuthorityRequestById);

                    if (itemModel[0] != null)
                    {
                        // ItemID, AuthorityTitle and AuthorityImage were requested for this item
                        // because GetAuthority reads all three from it.
                        var authority = await GetAuthority(itemModel[0], sectionId, language);
                        
                        if (authority != null)
                            authorityList.Add(authority);
                    }
                }

                var readRequestByCountry = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(_BYCOUNTRYFOLDERID)
                    .AddFieldsToRead("ItemID", "DisplayName")
                    .Language(language)
                    .Build();

                // Uses the same exact DisplayName match as GetAuthorityTitleList.
                ISitecoreItem countryElement = (await SitecoreSession.Session.ReadChildrenAsync(readRequestByCountry)).Where(x => x.DisplayName == countryDisplayName).FirstOrDefault();

                if (countryElement != null)
                {
                    var readAuthoritiesRequestByCountry = ItemSSCRequestBuilder
                        .ReadChildrenRequestWithId(countryElement.Id)
                        .AddFieldsToRead("ItemID", "AuthorityTitle", "AuthorityImage")
                        .Language(language)
                        .Build();

                    var authoritiesByCountry = await SitecoreSession.Session.ReadChildrenAsync(readAuthoritiesRequestByCountry);


                    foreach (var item in authoritiesByCountry)
                    {
                        var authority = await GetAuthority(item, sectionId, language);

                        if (authority != null)
                            authorityList.Add(authority);
                    }
                }
            }
            catch
            {
                //Return empty list
            }

            return authorityList;
        }
        #endregion

        #region Privates Methods
        /// <summary>
        /// Builds one AuthorityModel or returns null. It reads the authority's children, picks the
        /// first whose GuideLineLinkSection equals sectionId, reads that section's children and
        /// turns each into a GuidelineModel. Any exception gives null, which both public callers
        /// treat as a signal to skip this authority.
        /// </summary>
        private async Task<AuthorityModel> GetAuthority(ISitecoreItem item, string sectionId, string language)
        {
            try
            {
                // The ID comes from the item's ItemID field, so callers must have requested that
                // field.
                var readGuidelinesByAuthorityRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(item["ItemID"].RawValue)
                    .AddFieldsToRead("ItemID", "DisplayName", "GuideLineLinkSection")
                    .Language(language)
                    .Build();

                var guidelinesByAuthoritiesResponse = await SitecoreSession.Session.ReadChildrenAsync(readGuidelinesByAuthorityRequest);

                // sectionId is expected without braces: "ab12" becomes "{ab12}" and matches a
                // stored "{AB12}" because both sides are lower-cased.
                var fullsectionId = "{" + sectionId + "}";
                var section = guidelinesByAuthoritiesResponse.Where(x => x["GuideLineLinkSection"].RawValue.ToLower() == fullsectionId.ToLower()).FirstOrDefault();

                // No linked section means this authority has nothing for the requested section,
                // and the caller drops it.
                if (section == null)
                    return null;

                var authority = new AuthorityModel();
                authority.SitecoreId = item["ItemID"].RawValue;
                authority.AuthorityTitle = item["AuthorityTitle"].RawValue;
                authority.AuthorityImage = await new MethodExtension().GetMediaUrl(item["AuthorityImage"].RawValue);
                authority.Guidelines = new List<GuidelineModel>();

                // Unlike the other requests, this one gives no field list; GetGuideline reads
                // TemplateID and the kind-specific fields from these children.
                var readGuidelineRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(section.Id)
                    .Language(language)
                    .Build();

                var guidelinesResponse = await SitecoreSession.Session.ReadChildrenAsync(readGuidelineRequest);

                if (guidelinesResponse != null && guidelinesResponse.Any())
                {
                    foreach (var itemGuide in guidelinesResponse)
                    {
                        var guideline = GetGuideline(itemGuide);

                        // Unknown templates give null and are skipped. Accordions are kept only
                        // with a real title, and the other kinds only with a real body; empty text
                        // and the literal "$name" both count as missing.
                        if (guideline != null)
                        {
                            if (guideline.KindOfGuideline == "Accordion")
                            {
                                if (guideline.Title != string.Empty && guideline.Title != "$name")
                                    authority.Guidelines.Add(guideline);
                            }
                            else
                            {
                                if (guideline.Body != string.Empty && guideline.Body != "$name")
                                    authority.Guidelines.Add(guideline);
                            }
                        }
                    }

                }

                return authority;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Maps a guideline child item to a GuidelineModel by its template. TemplateID is
        /// upper-cased and stripped of braces before comparison, so
        /// "{f5b78b9d-6252-4ffa-9a13-2a4a9854320c}" matches _COLLAPSINGGUIDELIID. Information and
        /// SimpleText kinds get an empty Title and take their Body from SubStepValue or
        /// SimpleTextContent.
        /// </summary>
        private GuidelineModel GetGuideline(ISitecoreItem item)
        {
            var model = new GuidelineModel();
            switch (item["TemplateID"].RawValue.ToUpper().Replace("{", "").Replace("}", ""))
            {
                case _COLLAPSINGGUIDELIID:
                    model.KindOfGuideline = "Accordion";
                    model.Title = item["AccordionTitle"].RawValue;
                    model.Body = item["AccordionDescription"].RawValue;
                    break;
                case _INFORMATIONGUIDELIID:
                    model.KindOfGuideline = "Information";
                    model.Title = string.Empty;
                    model.Body = item["SubStepValue"].RawValue;
                    break;
                case _SIMPLETEXTGUIDELIID:
                    model.KindOfGuideline = "SimpleText";
                    model.Title = string.Empty;
                    model.Body = item["SimpleTextContent"].RawValue;
                    break;
                default:
                    // Not a guideline template: the caller skips it.
                    return null;
            }

            return model;
        }

        #endregion
    }
}
