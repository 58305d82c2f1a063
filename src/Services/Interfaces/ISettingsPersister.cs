/*
 * Checks whether a settings file exists, and reads or writes the Settings object.
 */
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISettingsPersister
    {
        bool HasFile();
        Models.Settings.Settings Read();
        void Write(Models.Settings.Settings settings);
    }
}
