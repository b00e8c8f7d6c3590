/*
 * One guideline: KindOfGuideline is "Accordion", "Information" or "SimpleText", and only
 * accordions carry a Title.
 */
namespace RalroRex.Services.Sitecore.Guidelines.Models
{
    public class GuidelineModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string KindOfGuideline { get; set; }

    }
}
