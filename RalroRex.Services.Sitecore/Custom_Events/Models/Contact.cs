/*
 * Plain data holder filled by ContactInformation.GetContact from the entity fields of the same
 * names; every property is a raw string value.
 */
namespace RalroRex.Services.Sitecore.Custom_Events.Models
{
    public class Contact
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
        public string Organisation { get; set; }
        public string JobTitle { get; set; }
        public string Role { get; set; }
        public string GeoLocation { get; set; }
        public string IndustrySector { get; set; }
        public string BestAtTALDAREN { get; set; }
    }
}
