/*
 * A guideline section: its item ID, GuideLineTitle text and image value; built by Sections.
 */
namespace RalroRex.Services.Sitecore.Guidelines.Models
{
    public class SectionModel
    {
        public string SitecoreId { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
