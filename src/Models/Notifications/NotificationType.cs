/*
 * Kinds of notifications, each with a kebab-case serialized name. Value 11 is unused, between
 * DownloadingUpdateComplete and InitFailed.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models.Notifications
{
    public enum NotificationType
    {
        [EnumMember(Value = "update-available")]
        UpdateAvailable = 1,

        [EnumMember(Value = "update-downloaded")]
        UpdateDownloaded = 2,

        [EnumMember(Value = "installing-updates-on-app-quit")]
        InstallingUpdatesOnAppQuit = 3,

        /// <summary>
        /// Serialized as "analytics-permission", which is not derived from the member name.
        /// </summary>
        [EnumMember(Value = "analytics-permission")]
        AskToEnableAnalytics = 4,

        [EnumMember(Value = "no-new-updates")]
        NoNewUpdates = 5,

        [EnumMember(Value = "https-root-cert-permission")]
        HttpsRootCertPermission = 6,

        [EnumMember(Value = "https-root-cert-success")]
        HttpsRootCertSuccess = 7,

        [EnumMember(Value = "https-root-cert-error")]
        HttpsRootCertError = 8,

        [EnumMember(Value = "downloading-update")]
        DownloadingUpdate = 9,

        [EnumMember(Value = "downloading-update-complete")]
        DownloadingUpdateComplete = 10,

        /// <summary>
        /// Serialized as "init-fail-info", which also differs from the member name.
        /// </summary>
        [EnumMember(Value = "init-fail-info")]
        InitFailed = 12,

        [EnumMember(Value = "start-trial-failed")]
        StartTrialFailed = 13
    }
}
