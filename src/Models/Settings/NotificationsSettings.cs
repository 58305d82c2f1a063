/*
 * Holds flags for notifications already shown, for MessagePack, and Clone returns a new instance
 * copying both.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class NotificationsSettings : System.ICloneable
    {
        [Key("isJoinAnalyticsNotificationAlreadyShown")]
        public bool IsJoinAnalyticsNotificationAlreadyShown { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false here and in the clone, unlike the plain bool
        /// above.
        /// </summary>
        [Key("certificateWarningShown")]
        public bool? CertificateWarningShown { get; set; }

        public object Clone()
        {
            return new NotificationsSettings
            {
                CertificateWarningShown = CertificateWarningShown,
                IsJoinAnalyticsNotificationAlreadyShown = IsJoinAnalyticsNotificationAlreadyShown
            };
        }
    }
}
