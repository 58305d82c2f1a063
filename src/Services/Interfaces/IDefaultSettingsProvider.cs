/*
 * Supplies a Settings object holding the default values.
 */
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IDefaultSettingsProvider
    {
        Models.Settings.Settings GetDefaultSettings();
    }
}
