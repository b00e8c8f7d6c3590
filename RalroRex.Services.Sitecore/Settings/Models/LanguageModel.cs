namespace RalroRex.Services.Sitecore.Settings.Models
{
    public class LanguageModel
    {
        public string SitecoreId { get; set; }
        /// <summary>
        /// A culture name such as "en".
        /// </summary>
        public string LanguageName { get; set; }
    }
}
