using Sitecore.MobileSDK.API;

namespace RalroRex.Services.Sitecore
{
    /// <summary>
    /// The current SDK session; LoginSitecore replaces it on each successful sign-in.
    /// </summary>
    public static class SitecoreSession
    {
        public static ISitecoreSSCSession Session { get; set; }
    }
}
