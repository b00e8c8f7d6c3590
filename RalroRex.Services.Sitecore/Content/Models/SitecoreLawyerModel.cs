/*
 * Lawyer data filled by Lawyers.GenerateLawyerModel from raw item fields; Office holds the
 * office's name and ImageUrl the result of GetMediaUrl on the Picture field.
 */
namespace RalroRex.Services.Sitecore.Content.Models
{
    public class SitecoreLawyerModel
    {
        public string SitecoreId { get; set; }
        public string DisplayName { get; set; }
        public string Role { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Office { get; set; }
        public string ImageUrl { get; set; }
    }
}
