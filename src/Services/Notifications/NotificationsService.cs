/*
 * Shows notifications over the notifications channel and runs the matching callback when a result
 * comes back. Each notification gets a generated ID. If a callback is given, it is stored under
 * that ID. The show message is then sent right away, or buffered while no channel is registered.
 * When a result arrives, its callback is removed and run once. Results with unknown or already
 * used IDs are ignored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Services.Communication;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Notifications
{
    internal class NotificationsService : CommunicationService<ShowNotificationPayload, NotificationResultPayload>, INotificationsService
    {
        private readonly INotificationIdGenerator idGenerator;
        /// <summary>
        /// Only notifications that have a callback are stored here, and each entry stays until its
        /// result arrives.
        /// </summary>
        private readonly ConcurrentDictionary<string, Action<int>> idToResultActionMap;
        public NotificationsService(INotificationIdGenerator idGenerator)
        {
            this.idGenerator = idGenerator;
            this.idToResultActionMap = new ConcurrentDictionary<string, Action<int>>();
        }

        public void ShowNotification<T>(NotificationType type, T notificationData, Action<int> resultAction = null)
        {
            string notificationId = this.idGenerator.Generate();
            if (resultAction != null &&
                !this.idToResultActionMap.TryAdd(notificationId, resultAction))
            {
                // A repeated ID throws before anything is sent, and the earlier callback is kept.
                throw new Exception("Notification with such ID already exists.");
            }

            var notificationPayload = new ShowNotificationPayload
            {
                notificationId = notificationId,
                notificationType = type,
                notificationData = notificationData
            };

            var message = new MessageWithPayload<ShowNotificationPayload>(MessageType.ShowNotification, notificationPayload);

            if (CommunicationChannel == null)
            {
                // The buffered message stays in bufferedMessages until a channel is registered.
                this.bufferedMessages.Add(message);
            }
            else
            {
                this.CommunicationChannel.Send(message);
            }

        }

        public void ShowNotification(NotificationType type, Action<int> resultAction = null)
        {
            ShowNotification<object>(type, null, resultAction);
        }

        protected override void OnMessageReceived(object sender, MessageWithPayload<NotificationResultPayload> e)
        {
            if (this.idToResultActionMap.Remove(e.payload.notificationId, out Action<int> resultAction))
            {
                resultAction(e.payload.result);
            }
        }
    }
}
