/*
 * An authority with its ID, title, GetMediaUrl image value and the guidelines kept for one
 * section; built by Authorities.GetAuthority.
 */
using System.Collections.Generic;

namespace RalroRex.Services.Sitecore.Guidelines.Models
{
    public class AuthorityModel
    {
        public string SitecoreId { get; set; }
        public string AuthorityTitle { get; set; }
        public string AuthorityImage { get; set; }
        public List<GuidelineModel> Guidelines { get; set; }
    }
}
