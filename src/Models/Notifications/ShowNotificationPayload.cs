/*
 * Request to show a notification, holding its ID, its type and any attached data.
 */
namespace Fiddler.WebUi.Models.Notifications
{
    public class ShowNotificationPayload
    {
        public string notificationId;
        public NotificationType notificationType;
        public object notificationData;
    }
}
