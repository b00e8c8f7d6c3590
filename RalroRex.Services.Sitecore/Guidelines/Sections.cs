/*
 * Lists guideline sections by reading the children of one fixed folder item in the requested
 * language. Items whose title is empty or "$name" are skipped. Each remaining item becomes a
 * SectionModel whose image field is passed through MethodExtension.GetMediaUrl.
 */
using RalroRex.Services.Sitecore.Guidelines.Models;
using Sitecore.MobileSDK.API;
using Sitecore.MobileSDK.API.Items;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Guidelines
{
    public class Sections
    {
        #region Public Methods
        public async Task<List<SectionModel>> GetSectionList(string language)
        {
            var sectionList = new List<SectionModel>();
            try
            {
                var readSectionsFolderRequest = ItemSSCRequestBuilder
                        .ReadChildrenRequestWithId("FDCEA537-303E-4917-A508-BA2B07FD34E6")
                        .Language(language)
                        .AddFieldsToRead("ItemID", "GuideLineTitle", "GuideLineImage")
                        .Build();

                var sectionsFolder = await SitecoreSession.Session.ReadChildrenAsync(readSectionsFolderRequest);

                // A null response returns null rather than an empty list, so callers must check
                // for both.
                if (sectionsFolder == null)
                    return null;

                foreach (var item in sectionsFolder)
                {
                    if (item != null && (item["GuideLineTitle"].RawValue != string.Empty && item["GuideLineTitle"].RawValue != "$name"))
                        sectionList.Add(await GenerateSectionModel(item));
                }

                return sectionList;
            }
            catch (System.Exception)
            {
                // On an exception the sections added so far are still returned.
                return sectionList;
                // ignored
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Expects ItemID, GuideLineTitle and GuideLineImage to have been requested on the item.
        /// </summary>
        private async Task<SectionModel> GenerateSectionModel(ISitecoreItem item)
        {
            var section = new SectionModel();
            section.SitecoreId = item["ItemID"].RawValue;
            section.Title = item["GuideLineTitle"].RawValue;
            section.Image = await new MethodExtension().GetMediaUrl(item["GuideLineImage"].RawValue);
            return section;
        }
        #endregion
    }
}
