/*
 * Wraps a composite analytics tracker and ties it to the user's analytics setting. Initialize must
 * run first: it builds the tracker with a proxy that routes requests to the gateway the running
 * proxy would use, and it subscribes to settings changes. Start begins tracking when analytics is
 * enabled. Otherwise it asks the user once through a notification. After that, toggling the
 * setting starts or stops the tracker. Each start raises Started, and only the first start tells
 * the tracker that this is a new session.
 */
using System;
using System.Net;
using Analytics;
using Analytics.Interfaces;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Notifications;
using Fiddler.WebUi.Services.Settings;

using static Fiddler.WebUi.Services.GeneralInformation.GeneralInformationEntry;

namespace Fiddler.WebUi.Services.Analytics
{
    internal class DefaultAnalyticsService : IAnalyticsService
    {
        private readonly IGeneralInformationService generalInformationService;
        private readonly ISettingsService settingsService;
        private readonly INotificationsService notificationsService;
        /// <summary>
        /// This stays true until the first start. Only the first tracker.Start call passes true,
        /// and later starts pass false.
        /// </summary>
        private bool isNewSession;
        /// <summary>
        /// This is null until Initialize runs. Stop and the Track methods use it directly, so
        /// Initialize must come before them.
        /// </summary>
        private ICompositeTracker tracker;

        public event EventHandler Started;

        public DefaultAnalyticsService(IGeneralInformationService generalInformationService, ISettingsService settingsService, INotificationsService notificationsService)
        {
            this.generalInformationService = generalInformationService;
            this.settingsService = settingsService;
            this.notificationsService = notificationsService;
        }

        public void Initialize()
        {
            this.isNewSession = true;
            // Product name and version are read from general information. The last argument
            // supplies the proxy that the tracker's web requests go through.
            this.tracker = TrackerBuilder.Instance
                .AddGoogleAnalytics(this.generalInformationService[GoogleAnalyticsTrackingId],
                                     this.generalInformationService[InformalProductName],
                                     this.generalInformationService[ProductVersion],
                                     0d,
                                     new BypassFiddlerProxy())
                .Build();

            this.settingsService.SettingsChanged += this.OnSettingsChanged;
        }

        private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // The tracker reacts only when EnableAnalytics actually flips. Changes to other
            // settings leave it as it is.
            if (e.OldSettings.General.EnableAnalytics != e.NewSettings.General.EnableAnalytics)
            {
                if (e.NewSettings.General.EnableAnalytics)
                {
                    StartInternal();
                }
                else
                {
                    Stop();
                }
            }
        }

        public void Start()
        {
            Models.Settings.Settings settings = this.settingsService.Get();
            if (settings.General.EnableAnalytics)
            {
                StartInternal();
            }
            else if (!settings.Notifications.IsJoinAnalyticsNotificationAlreadyShown)
            {
                // When analytics is off and the user has not been asked, the opt-in notification
                // is shown. Once that flag is saved, Start does nothing while analytics stays off.
                ShowAnalyticsNotification();
            }
        }

        public void Stop()
        {
            this.tracker.Stop();
        }

        public void TrackException(Exception exception)
        {
            this.tracker.TrackException(exception);
        }

        public void TrackFeature(string category, string action, string label = null)
        {
            this.tracker.TrackFeature(category, action, label);
        }

        public void TrackFeatureValue(string category, string action, long value)
        {
            this.tracker.TrackFeatureValue(category, action, value);
        }

        private void StartInternal()
        {
            this.tracker.Start(this.isNewSession);
            this.isNewSession = false;
            this.Started?.Invoke(this, EventArgs.Empty);
        }

        private void ShowAnalyticsNotification()
        {
            this.notificationsService.ShowNotification(NotificationType.AskToEnableAnalytics, (int result) =>
            {
                // Any result marks the notification as shown, so the user is asked only once. Only
                // Approve also enables analytics and starts the tracker, and this happens before
                // the settings are saved.
                var dialogResult = (PermissionNotificationResult)result;
                Models.Settings.Settings settings = settingsService.Get();
                settings.Notifications.IsJoinAnalyticsNotificationAlreadyShown = true;
                if (dialogResult == PermissionNotificationResult.Approve)
                {
                    settings.General.EnableAnalytics = true;
                    this.StartInternal();
                }

                this.settingsService.TrySet(settings, out _);
            });
        }

        /// <summary>
        /// Proxy for the tracker's web requests. A relative URI, no running proxy object, or no
        /// gateway for the origin means a direct connection. Otherwise requests go to the gateway
        /// endpoint that the running proxy would use for that scheme, host and port.
        /// </summary>
        private class BypassFiddlerProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; } = CredentialCache.DefaultNetworkCredentials;

            public Uri GetProxy(Uri destination)
            {
                return CheckUri(destination,
                    () => destination,
                    uri => uri);
            }

            public bool IsBypassed(Uri host)
            {
                return CheckUri(host,
                    () => true,
                    uri => false);
            }

            private T CheckUri<T>(Uri uri, Func<T> bypass, Func<Uri, T> proxy)
            {
                if (!uri.IsAbsoluteUri)
                {
                    return bypass();
                }

                var fiddlerProxy = FiddlerApplication.oProxy;
                if (fiddlerProxy == null)
                {
                    return bypass();
                }

                IPEndPoint endpoint = fiddlerProxy.FindGatewayForOrigin(uri.Scheme, $"{uri.Host}:{uri.Port}");
                if (endpoint == null)
                {
                    return bypass();
                }

                // The endpoint's address and port text becomes the proxy URI returned to GetProxy.
                return proxy(new UriBuilder(endpoint.ToString()).Uri);
            }
        }
    }
}
