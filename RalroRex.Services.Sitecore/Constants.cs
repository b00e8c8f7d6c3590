/*
 * Shared constant strings: two website base addresses, the user domain, and the _AnDomain, _AnName
 * and _AnKey account values.
 */
namespace RalroRex.Services.Sitecore
{
    public static class Constants
    {
        public const string _Website = "https://app.example/";
        public const string _CyroTroWebsite = "http://www.news.example/";

        public const string _UserDomain = "extranet";
        public const string _AnDomain = "DawnRaid";
        public const string _AnName = "AppGuestUser";
        public const string _AnKey = "<APP_GUEST_PASSWORD>";

    }
}
