/*
 * Shows notifications of a given type, with or without typed data, and passes an integer result to
 * an optional callback.
 */
using Fiddler.WebUi.Models.Notifications;
using System;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface INotificationsService : IMessagesService<ShowNotificationPayload, NotificationResultPayload>
    {
        void ShowNotification<T>(NotificationType type, T notificationData, Action<int> resultAction = null);

        void ShowNotification(NotificationType type, Action<int> resultAction = null);
    }
}
