/*
 * One selectable country, holding its Sitecore item ID and name as Countries reads them.
 */
namespace RalroRex.Services.Sitecore.Models
{
    public class CountryModel
    {
        public string SitecoreId { get; set; }
        public string CountryName { get; set; }
    }
}
