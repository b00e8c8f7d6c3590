using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RalroRex.Services.Sitecore
{
    public class MethodExtension
    {
        /// <summary>
        /// The media URL of an image field's raw value (&lt;image mediaid="{…}" … /&gt;), or "" when
        /// the field holds no image.
        /// </summary>
        public Task<string> GetMediaUrl(string rawValue)
        {
            var match = Regex.Match(rawValue ?? "", "mediaid=\"\\{?([0-9A-Fa-f-]+)\\}?\"");
            if (!match.Success)
            {
                return Task.FromResult("");
            }
            return Task.FromResult(Constants._Website + "-/media/" + match.Groups[1].Value.Replace("-", "").ToLower() + ".ashx");
        }
    }
}
