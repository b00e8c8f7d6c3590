/*
 * Settings of one country as CountrySettings reads them. LanguagesList keeps the order of the
 * country's language field.
 */
using System.Collections.Generic;

namespace RalroRex.Services.Sitecore.Settings.Models
{
    public class CountrySettingsModel
    {
        public string CountryDisplayName { get; set; }
        public string CountryDefaultEmailTo { get; set; }
        public string CountryDefaultPhone { get; set; }
        public List<LanguageModel> LanguagesList { get; set; }
    }
}
