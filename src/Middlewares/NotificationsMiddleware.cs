/*
 * Serves the notifications web socket and acts as the channel through which the notifications
 * service shows notifications and hears their results. Each socket registers this instance as the
 * service's channel and runs the base class loops. Send passes show-notification messages to the
 * base class. Incoming JSON is deserialized into notification results and raised through Received.
 * A shared counter of open sockets, changed only through Interlocked, keeps the channel registered
 * until the last socket ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Services.WebSockets;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Middlewares
{
    internal class NotificationsMiddleware : BiDirectionalWebSocketMiddlerwareBase, ICommunicationChannel<ShowNotificationPayload, NotificationResultPayload>
    {
        private readonly INotificationsService notificationsService;
        private int openConnections;

        public NotificationsMiddleware(
            RequestDelegate next,
            ISerializer serializer,
            IStringEncoder stringEncoder,
            ILogger<WebSocketWrapper> logger,
            INotificationsService notificationsService)
            : base(next, serializer, stringEncoder, logger)
        {
            this.notificationsService = notificationsService;
        }

        public event EventHandler<MessageWithPayload<NotificationResultPayload>> Received;

        public void Send(MessageWithPayload<ShowNotificationPayload> message)
        {
            base.Send(message);
        }

        protected override void HandleReceivedData(string json)
        {
            // Results are typed at this point, so listeners get the notification ID and the
            // integer result without parsing them again. If there are no subscribers, the result
            // is dropped.
            MessageWithPayload<NotificationResultPayload> message = this.serializer.Deserialize<MessageWithPayload<NotificationResultPayload>>(json);
            this.Received?.Invoke(this, message);
        }

        /// <summary>
        /// Clearing the channel when the last socket disconnects sends later notifications to the
        /// buffer instead of a closed socket.
        /// </summary>
        protected override async Task Invoke(IWebSocket webSocket)
        {
            Interlocked.Increment(ref this.openConnections);
            this.notificationsService.CommunicationChannel = this;

            try
            {
                ReceiveSocketData(webSocket);
                await SendWebSocketData(webSocket);
            }
            finally
            {
                if (Interlocked.Decrement(ref this.openConnections) == 0)
                {
                    this.notificationsService.CommunicationChannel = null;
                }
            }
        }
    }
}
