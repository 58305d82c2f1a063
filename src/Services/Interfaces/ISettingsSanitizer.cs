/*
 * Sanitizes the given Settings object; the method returns nothing.
 */
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISettingsSanitizer
    {
        void Sanitize(Models.Settings.Settings settings);
    }
}
