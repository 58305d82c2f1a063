/*
 * Bundles every settings section under one root object that MessagePack serializes with a key per
 * section. The class carries version 2 through SettingsVersion and implements ISettings from the
 * settings-conversion namespace. Clone builds a deep copy by asking each section for its own
 * clone, so edits to the copy do not reach the original's sections.
 */
using MessagePack;
using Fiddler.WebUi.SettingsConversion;
using Fiddler.WebUi.SettingsConversion.Interfaces;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    [SettingsVersion(2)]
    public class Settings : System.ICloneable, ISettings
    {
        [Key("general")]
        public GeneralSettings General { get; set; }

        [Key("https")]
        public HttpsSettings Https { get; set; }

        [Key("connections")]
        public ConnectionsSettings Connections { get; set; }

        [Key("gateway")]
        public GatewaySettings Gateway { get; set; }

        [Key("toolbar")]
        public ToolbarSettings Toolbar { get; set; }

        [Key("notifications")]
        public NotificationsSettings Notifications { get; set; }

        [Key("composer")]
        public ComposerSettings Composer { get; set; }

        [Key("theme")]
        public ThemeSettings Theme { get; set; }

        /// <summary>
        /// Produces a new root whose eight sections are each replaced by that section's own Clone
        /// result rather than shared references.
        /// </summary>
        public object Clone()
        {
            var settings = new Settings();

            // Every section must be set before cloning: a null section throws
            // NullReferenceException on its Clone call, and an as cast gives null only if a Clone
            // returns another type.
            settings.General = this.General.Clone() as GeneralSettings;
            settings.Https = this.Https.Clone() as HttpsSettings;
            settings.Connections = this.Connections.Clone() as ConnectionsSettings;
            settings.Gateway = this.Gateway.Clone() as GatewaySettings;
            settings.Toolbar = this.Toolbar.Clone() as ToolbarSettings;
            settings.Notifications = this.Notifications.Clone() as NotificationsSettings;
            settings.Composer = this.Composer.Clone() as ComposerSettings;
            settings.Theme = this.Theme.Clone() as ThemeSettings;

            return settings;
        }
    }
}
