/*
 * Carries the settings before and after a change, with MessagePack string keys naming each
 * serialized field.
 */
using MessagePack;

namespace Fiddler.WebUi.Services.Settings
{
    [MessagePackObject]
    public class SettingsChangedEventArgs
    {
        public SettingsChangedEventArgs(Models.Settings.Settings oldSettings, Models.Settings.Settings newSettings)
        {
            OldSettings = oldSettings;
            NewSettings = newSettings;
        }

        [Key("oldSettings")]
        public Models.Settings.Settings OldSettings { get; }

        [Key("newSettings")]
        public Models.Settings.Settings NewSettings { get; }
    }
}
