using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.SettingsConversion.Interfaces;

namespace Fiddler.WebUi.SettingsConversion
{
    /// <summary>
    /// The version 1 layout of the settings file: six sections of lower-case public fields. It has
    /// no composer or theme section and fewer fields than the current settings.
    /// </summary>
    [SettingsVersion(1)]
    public class SettingsV1 : ISettings
    {
        public GeneralSection general;
        public HttpsSection https;
        public ConnectionsSection connections;
        public GatewaySection gateway;
        public ToolbarSection toolbar;
        public NotificationsSection notifications;

        public class GeneralSection
        {
            public bool enableAutoUpdate;
            public bool enableAnalytics;
        }

        public class HttpsSection
        {
            public bool decryptHttpsTraffic;
        }

        public class ConnectionsSection
        {
            public ushort listenPort;
            public bool registerAsSystemProxyOnStartup;
            public bool allowRemoteComputersToConnect;
        }

        public class GatewaySection
        {
            public GatewayMode mode;
            public string proxy;
            public string bypassList;
        }

        public class ToolbarSection
        {
            public bool decode;
            public bool stream;
        }

        public class NotificationsSection
        {
            public bool isJoinAnalyticsNotificationAlreadyShown;
        }
    }
}
