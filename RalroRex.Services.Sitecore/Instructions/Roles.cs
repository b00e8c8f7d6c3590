/*
 * Lists the roles as the children of a fixed Sitecore roles folder, read in the given language.
 * Each role gets its ID, its title and an image address from MethodExtension.GetMediaUrl. Children
 * with an empty or "$name" title are skipped, and a failure returns the roles read so far.
 */
using RalroRex.Services.Sitecore.Instructions.Models;
using Sitecore.MobileSDK.API;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Instructions
{
    public class Roles
    {
        /// <summary>
        /// Sitecore ID of the folder whose children are the roles.
        /// </summary>
        private const string _ROLESFOLDERID = "C733CD60-4895-49F2-BECD-EAD32E677167";

        public async Task<List<RoleModel>> GetRolList(string language)
        {
            var roleList = new List<RoleModel>();
            try
            {
                var readRolesRequest = ItemSSCRequestBuilder
                    .ReadChildrenRequestWithId(_ROLESFOLDERID)
                    .AddFieldsToRead("ItemID", "RoleTitle", "RoleImage")
                    .Language(language)
                    .Build();

                var roles = await SitecoreSession.Session.ReadChildrenAsync(readRolesRequest);

                foreach (var item in roles)
                {
                    if (item["RoleTitle"].RawValue != string.Empty && item["RoleTitle"].RawValue != "$name")
                    {
                        roleList.Add(new RoleModel
                        {
                            SitecoreId = item["ItemID"].RawValue,
                            Title = item["RoleTitle"].RawValue,
                            Image = await new MethodExtension().GetMediaUrl(item["RoleImage"].RawValue)
                        });
                    }
                }
            }
            catch
            {
                //Return the roles read so far
            }

            return roleList;
        }
    }
}
