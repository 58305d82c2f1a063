/*
 * Reports analytics events when settings change, and also reports the operating system platform
 * once, after analytics first starts. Initialize subscribes to the analytics Started event and to
 * settings changes. Each settings change is compared group by group, and every field that differs
 * sends one SettingChanged event labelled with the field name. Most fields also send their new
 * value as text. ListenPort, the gateway proxy and the bypass list only report that they changed.
 */
using System;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Settings;

using GeneralSettings = Fiddler.WebUi.Models.Settings.GeneralSettings;
using HttpsSettings = Fiddler.WebUi.Models.Settings.HttpsSettings;
using ConnectionsSettings = Fiddler.WebUi.Models.Settings.ConnectionsSettings;
using GatewaySettings = Fiddler.WebUi.Models.Settings.GatewaySettings;
using ToolbarSettings = Fiddler.WebUi.Models.Settings.ToolbarSettings;
using NotificationsSettings = Fiddler.WebUi.Models.Settings.NotificationsSettings;

namespace Fiddler.WebUi.Services.Analytics
{
    internal class DefaultFeatureTrackingService : IFeatureTrackingService
    {
        private const string SettingChangedCategory = "SettingChanged";

        private readonly IAnalyticsService analytics;
        private readonly ISettingsService settingsService;
        private readonly IGeneralInformationService generalInformationService;

        public DefaultFeatureTrackingService(IAnalyticsService analytics, ISettingsService settingsService, IGeneralInformationService generalInformationService)
        {
            this.analytics = analytics;
            this.settingsService = settingsService;
            this.generalInformationService = generalInformationService;
        }

        public void Initialize()
        {
            this.analytics.Started += this.OnAnalyticsStarted;
            this.settingsService.SettingsChanged += this.OnSettingsChanged;
        }

        private void OnAnalyticsStarted(object sender, EventArgs e)
        {
            // Unsubscribing inside the handler means the platform event is sent only on the first
            // Started, even if analytics is later stopped and started again.
            this.analytics.Started -= this.OnAnalyticsStarted;
            this.analytics.TrackFeature(
                category: "OperatingSystemPlatform",
                action: generalInformationService.OperatingSystemPlatform.ToString());
        }

        private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Groups are compared separately, so one settings change can send several events. For
            // example, toggling Decode and Stream in one save sends two events, each with its new
            // value such as False.
            this.TrackSettingsChanges(e.OldSettings.General, e.NewSettings.General);
            this.TrackSettingsChanges(e.OldSettings.Https, e.NewSettings.Https);
            this.TrackSettingsChanges(e.OldSettings.Connections, e.NewSettings.Connections);
            this.TrackSettingsChanges(e.OldSettings.Gateway, e.NewSettings.Gateway);
            this.TrackSettingsChanges(e.OldSettings.Toolbar, e.NewSettings.Toolbar);
            this.TrackSettingsChanges(e.OldSettings.Notifications, e.NewSettings.Notifications);
        }

        private void TrackSettingsChanges(GeneralSettings oldSettings, GeneralSettings newSettings)
        {
            // Labels are fixed strings, so renaming a property leaves the reported label
            // unchanged. DecryptHTTPs below, for instance, differs from its property name.
            TrackSettingChangedValue(oldSettings.EnableAutoUpdate, newSettings.EnableAutoUpdate, "EnableAutoUpdate");
            TrackSettingChangedValue(oldSettings.EnableAnalytics, newSettings.EnableAnalytics, "EnableAnalytics");
        }

        private void TrackSettingsChanges(HttpsSettings oldSettings, HttpsSettings newSettings)
        {
            TrackSettingChangedValue(oldSettings.DecryptHttpsTraffic, newSettings.DecryptHttpsTraffic, "DecryptHTTPs");
        }

        private void TrackSettingsChanges(ConnectionsSettings oldSettings, ConnectionsSettings newSettings)
        {
            // For the port, only the fact of a change is sent, not the new number. Changing 8888
            // to 8866 sends just the label ListenPort.
            TrackSettingChange(oldSettings.ListenPort, newSettings.ListenPort, "ListenPort");
            TrackSettingChangedValue(oldSettings.RegisterAsSystemProxyOnStartup, newSettings.RegisterAsSystemProxyOnStartup, "RegisterAsSystemProxyOnStartup");
            TrackSettingChangedValue(oldSettings.AllowRemoteComputersToConnect, newSettings.AllowRemoteComputersToConnect, "AllowRemoteComputersToConnect");
        }

        private void TrackSettingsChanges(GatewaySettings oldSettings, GatewaySettings newSettings)
        {
            TrackSettingChangedValue(oldSettings.Mode, newSettings.Mode, "GatewayMode");
            // The proxy and bypass list values are never sent, only that they changed.
            TrackSettingChange(oldSettings.Proxy, newSettings.Proxy, "GatewayProxy");
            TrackSettingChange(oldSettings.BypassList, newSettings.BypassList, "GatewayBypassList");
        }

        private void TrackSettingsChanges(ToolbarSettings oldSettings, ToolbarSettings newSettings)
        {
            TrackSettingChangedValue(oldSettings.Decode, newSettings.Decode, "Decode");
            TrackSettingChangedValue(oldSettings.Stream, newSettings.Stream, "Stream");
        }

        private void TrackSettingsChanges(NotificationsSettings oldSettings, NotificationsSettings newSettings)
        {
            TrackSettingChangedValue(oldSettings.IsJoinAnalyticsNotificationAlreadyShown, newSettings.IsJoinAnalyticsNotificationAlreadyShown, "IsJoinAnalyticsNotificationAlreadyShown");
        }

        /// <summary>
        /// Equals is called on the old value, so a null old setting throws. Booleans, numbers and
        /// strings compare by value, and other types use their own Equals.
        /// </summary>
        private void TrackSettingChange(object oldSetting, object newSetting, string label)
        {
            if (!oldSetting.Equals(newSetting))
            {
                this.analytics.TrackFeature(SettingChangedCategory, label);
            }
        }

        private void TrackSettingChangedValue(object oldSetting, object newSetting, string label)
        {
            if (!oldSetting.Equals(newSetting))
            {
                // The new value is sent as text through ToString, e.g. True or False for the
                // boolean settings.
                this.analytics.TrackFeature(SettingChangedCategory, label, newSetting.ToString());
            }
        }
    }
}
