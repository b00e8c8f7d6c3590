/*
 * Carries the raw DefaultToEmail and EmailTemplate values read for one call-to-action button of a
 * checkbox instruction.
 */
namespace RalroRex.Services.Sitecore.Instructions.Models
{
    public class CTAEmailModel
    {
        public string DefaultToEmail { get; set; }
        public string EmailTemplate { get; set; }
    }
}
