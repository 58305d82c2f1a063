/*
 * Converts version 1 settings to version 2 by starting from the current defaults and copying over
 * each field that version 1 has.
 */
using Fiddler.WebUi.Services.Settings;
using Fiddler.WebUi.SettingsConversion.Interfaces;

namespace Fiddler.WebUi.SettingsConversion
{
    /// <summary>
    /// Maps the version 1 layout into the current settings. What version 1 lacks (the welcome
    /// screen, certificate errors and warning, bypassed hosts, composer and theme) keeps the
    /// default value.
    /// </summary>
    internal class SettingsV1ToV2Converter : ISettingsConverter<SettingsV1, Models.Settings.Settings>
    {
        public uint InputSettingsVersion => 1;

        public uint OutputSettingsVersion => 2;

        public Models.Settings.Settings Convert(ISettings settings)
        {
            // This is a direct cast, so any input that is not SettingsV1 throws
            // InvalidCastException.
            var input = (SettingsV1)settings;
            var output = new DefaultSettingsProvider().GetDefaultSettings();

            output.General.EnableAutoUpdate = input.general.enableAutoUpdate;
            output.General.EnableAnalytics = input.general.enableAnalytics;

            output.Https.DecryptHttpsTraffic = input.https.decryptHttpsTraffic;

            // Values are copied without checks, so a port that was out of range in version 1 is
            // still out of range here.
            output.Connections.ListenPort = input.connections.listenPort;
            output.Connections.RegisterAsSystemProxyOnStartup = input.connections.registerAsSystemProxyOnStartup;
            output.Connections.AllowRemoteComputersToConnect = input.connections.allowRemoteComputersToConnect;

            output.Gateway.Mode = input.gateway.mode;
            output.Gateway.Proxy = input.gateway.proxy;
            output.Gateway.BypassList = input.gateway.bypassList;

            output.Toolbar.Decode = input.toolbar.decode;
            output.Toolbar.Stream = input.toolbar.stream;

            output.Notifications.IsJoinAnalyticsNotificationAlreadyShown = input.notifications.isJoinAnalyticsNotificationAlreadyShown;

            return output;
        }
    }
}
