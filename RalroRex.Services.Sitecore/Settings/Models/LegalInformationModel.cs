/*
 * A legal text's title and content as LegalInformation reads them. Both are "" after a failed
 * read.
 */
namespace RalroRex.Services.Sitecore.Settings.Models
{
    public class LegalInformationModel
    {
        public string Title { get; set; }
        /// <summary>
        /// HTML markup.
        /// </summary>
        public string Content { get; set; }
    }
}
