using RalroRex.Services.Sitecore.Models;
using RalroRex.Services.Sitecore.Settings.Models;

namespace RalroRex.Models.Settings
{
    /// <summary>
    /// A chosen country with its settings, as CountrySelectorView sends it.
    /// </summary>
    public class ContryForSettingsModel
    {
        public CountryModel Country { get; set; }
        public CountrySettingsModel Settings { get; set; }
    }
}
