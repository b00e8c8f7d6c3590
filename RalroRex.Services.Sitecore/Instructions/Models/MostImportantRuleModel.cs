/*
 * Holds an accordion's title and description text as plain strings.
 */
namespace RalroRex.Services.Sitecore.Instructions.Models
{
    public class MostImportantRuleModel
    {
        public string AccordionTitle { get; set; }
        public string AccordionDescription { get; set; }
    }
}
