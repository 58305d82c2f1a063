/*
 * Result for a shown notification, matched back to it by its ID.
 */
namespace Fiddler.WebUi.Models.Notifications
{
    public class NotificationResultPayload
    {
        public string notificationId;
        public int result;
    }
}
