/*
 * Fetches contact data from the server's custom Mobile controller (ContactData action, task ID
 * "0") and copies the fields of the first returned entity into a Contact. Any exception, including
 * one raised while reading the entity or its fields, yields null, so callers must handle a null
 * result.
 */
using RalroRex.Services.Sitecore.Custom_Events.Models;
using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Custom_Events
{
    public class ContactInformation
    {
        public async Task<Contact> GetContact()
        {
            try
            {
                var readItemRequestById = EntitySSCRequestBuilder
                    .ReadEntitiesRequestWithPath()
                    .Namespace("Weltanix-Sitecore-WebApi")
                    .Controller("Mobile")
                    .TaskId("0")
                    .Action("ContactData")
                    .Build();

                var response = await SitecoreSession.Session.ReadEntityAsync(readItemRequestById);

                // Only the first entity is used; each property takes that entity's field of the
                // same name.
                return new Contact
                {
                    FirstName = response[0]["FirstName"].RawValue,
                    LastName = response[0]["LastName"].RawValue,
                    Name = response[0]["Name"].RawValue,
                    Organisation = response[0]["Organisation"].RawValue,
                    JobTitle = response[0]["JobTitle"].RawValue,
                    Role = response[0]["Role"].RawValue,
                    GeoLocation = response[0]["GeoLocation"].RawValue,
                    IndustrySector = response[0]["IndustrySector"].RawValue,
                    BestAtTALDAREN = response[0]["BestAtTALDAREN"].RawValue
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
