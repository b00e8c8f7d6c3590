/*
 * Reads the children of a fixed Sitecore rules folder in the given language and turns each into an
 * accordion entry of title and description, in the folder's order. Entries with an empty or
 * "$name" title are left out, and a failure returns the entries read so far.
 */
using RalroRex.Services.Sitecore.Instructions.Models;
using Sitecore.MobileSDK.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Instructions
{
    public class MostImportantRules
    {
        /// <summary>
        /// Sitecore ID of the folder whose children are the rules.
        /// </summary>
        private const string _RULESFOLDERID = "84365F71-2AD7-42DE-A397-ECE4349FB32C";

        public async Task<List<MostImportantRuleModel>> GetMostImportantRuleList(string language)
        {
            var ruleList = new List<MostImportantRuleModel>();
            try
            {
                var readRulesRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(_RULESFOLDERID)
                    .AddFieldsToRead("AccordionTitle", "AccordionDescription")
                    .Language(language)
                    .Build();

                var rules = await SitecoreSession.Session.ReadChildrenAsync(readRulesRequest);

                foreach (var item in rules)
                {
                    // Only the title is checked, so an entry with a title but an empty description
                    // is still listed.
                    if (item["AccordionTitle"].RawValue != string.Empty && item["AccordionTitle"].RawValue != "$name")
                    {
                        ruleList.Add(new MostImportantRuleModel
                        {
                            AccordionTitle = item["AccordionTitle"].RawValue,
                            AccordionDescription = item["AccordionDescription"].RawValue
                        });
                    }
                }
            }
            catch
            {
                //Return the rules read so far
            }

            return ruleList;
        }
    }
}
