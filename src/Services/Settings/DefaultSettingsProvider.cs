/*
 * Builds the factory-default settings as a new object graph on every call, so a caller can change
 * the result without affecting later defaults. The values satisfy the default rules in this
 * namespace. Port 8866 lies inside the 1025–65535 range the validator enforces. The gateway uses
 * the system proxy, so its empty proxy string is not rejected. Gateway strings are empty rather
 * than null, which keeps the sanitizer's Trim calls from throwing.
 */
using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Settings
{
    internal class DefaultSettingsProvider : IDefaultSettingsProvider
    {
        public Models.Settings.Settings GetDefaultSettings()
        {
            // Each section is a fresh instance, so two callers never share nested objects.
            return new()
            {
                General = new()
                {
                    EnableAutoUpdate = true,
                    ShowWelcomeScreen = true,
                    EnableAnalytics = true,
                },
                Https = new()
                {
                    DecryptHttpsTraffic = false,
                    IgnoreServerCertErrors = false,
                },
                Connections = new()
                {
                    ListenPort = 8866,
                    RegisterAsSystemProxyOnStartup = true,
                    AllowRemoteComputersToConnect = false,
                    HostsThatBypassFiddler = "",
                },
                Gateway = new()
                {
                    Mode = GatewayMode.UseSystemProxy,
                    Proxy = string.Empty,
                    BypassList = string.Empty,
                },
                Toolbar = new()
                {
                    Decode = false,
                    Stream = false,
                },
                Notifications = new()
                {
                    CertificateWarningShown = false,
                    IsJoinAnalyticsNotificationAlreadyShown = true,
                },
                Composer = new() { FollowRedirects = true },
                Theme = new()
                {
                    Name = "Default Light",
                    Theme = "Light",
                    Background = "#fff",
                    Color = "#000",
                    Accent = "#1C61FD",
                },
            };
        }
    }
}
