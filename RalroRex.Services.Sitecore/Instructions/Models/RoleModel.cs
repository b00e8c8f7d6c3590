/*
 * A role entry holding its item ID, title and image string.
 */
namespace RalroRex.Services.Sitecore.Instructions.Models
{
    public class RoleModel
    {
        public string SitecoreId { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
