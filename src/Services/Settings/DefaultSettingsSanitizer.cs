/*
 * Trims surrounding whitespace from the gateway proxy and bypass list in place. Both must be
 * non-null or Trim throws.
 */
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Settings
{
    public class DefaultSettingsSanitizer : ISettingsSanitizer
    {
        public void Sanitize(Models.Settings.Settings settings)
        {
            settings.Gateway.Proxy = settings.Gateway.Proxy.Trim();
            settings.Gateway.BypassList = settings.Gateway.BypassList.Trim();
        }
    }
}
