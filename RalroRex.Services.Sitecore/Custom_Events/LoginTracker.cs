/*
 * Sends a RegisterEvent call to the same custom Mobile controller that serves contact data and
 * ignores the response. Every exception from building or sending the request is caught, so
 * awaiting TrackLogin does not throw from the call.
 */
using Sitecore.MobileSDK.API;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore.Custom_Events
{
    public class LoginTracker
    {
        public async Task TrackLogin()
        {

            try
            {
                var registerEventRequest = EntitySSCRequestBuilder
                    .ReadEntitiesRequestWithPath()
                    .Namespace("Weltanix-Sitecore-WebApi")
                    .Controller("Mobile")
                    .TaskId("0")
                    .Action("RegisterEvent")
                    .Build();

                await SitecoreSession.Session.ReadEntityAsync(registerEventRequest);
            }
            catch
            {
                //Not for the user to worry
            }
        }
    }
}
