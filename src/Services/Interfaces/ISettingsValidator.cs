/*
 * Validates a Settings object and returns a ValidationResult.
 */
using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Services.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISettingsValidator
    {
        ValidationResult Validate(Models.Settings.Settings settings);
    }
}
