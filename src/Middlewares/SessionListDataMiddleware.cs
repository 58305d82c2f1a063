/*
 * Connects one WebSocket client to SessionDataService. Session and snapshot events become typed
 * messages to the client, and client messages are handled as they arrive; the only one handled is
 * a request to clear one source's sessions. Invoke subscribes first, so no event is missed, then
 * starts receiving and awaits the send loop. When that loop ends, the subscription is removed.
 * SendMessage, the serializer and both loops come from the base class.
 */
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Services.WebSockets;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using MessagesJSON = Fiddler.WebUi.Models.MessageWithPayload<string>;
using SessionExtensions = Fiddler.WebUi.Extensions.SessionExtensions;

namespace Fiddler.WebUi.Middlewares
{
    class SessionListDataMiddleware : BiDirectionalWebSocketMiddlerwareBase
    {
        /// <summary>
        /// Supplies the session events this socket forwards and performs the clears the client asks
        /// for.
        /// </summary>
        private SessionDataService sessionDataService;
        private readonly SessionExtensions sessionExtensions;

        public SessionListDataMiddleware(RequestDelegate next,
                                   SessionDataService sessionDataService,
                                   SessionExtensions sessionExtensions,
                                   ISerializer serializer,
                                   IStringEncoder stringEncoder,
                                   ILogger<WebSocketWrapper> logger)
               : base(next, serializer, stringEncoder, logger)
        {
            this.sessionDataService = sessionDataService;
            this.sessionExtensions = sessionExtensions;
        }

        /// <summary>
        /// The payload is always read as a string. For ClearSessions it must be a Guid string, or
        /// Guid.Parse throws FormatException before anything is cleared. Any other message type
        /// throws NotImplementedException.
        /// </summary>
        protected override void HandleReceivedData(string json)
        {
            MessagesJSON message = serializer.Deserialize<MessagesJSON>(json);

            switch (message.Type)
            {
                // Incoming messages types
                case MessageType.ClearSessions:
                    string sessionsSourceGuid = message.payload;

                    // The sessions are cleared before the confirmation is queued, and the
                    // confirmation echoes the same id string the client sent.
                    sessionDataService.ClearSessions(Guid.Parse(sessionsSourceGuid));
                    SendMessage(MessageType.SessionsCleared, sessionsSourceGuid);
                    break;
                default:
                    throw new NotImplementedException(string.Format("Handler for MessageType {0} not implemented.", message.Type));
            }
        }

        /// <summary>
        /// The callbacks are invoked by the service for as long as the subscription lasts, so they
        /// may queue messages from outside this method's flow.
        /// </summary>
        protected override async Task Invoke(IWebSocket webSocket)
        {
            int subscriptionId = await sessionDataService.Subscribe(
                onBufferedSessions: (displaySessionsWithSource) =>
                {
                    // ToArray turns every buffered session into a list item, tagged with the
                    // source id, while the callback runs. The message carries that fixed array,
                    // not a lazy sequence read at send time.
                    SendMessage(MessageType.BufferedSessions,
                        new
                        {
                            sessionsSourceId = displaySessionsWithSource.sessionsSourceId,
                            sessions = displaySessionsWithSource.Sessions.Select(session => sessionExtensions.ConvertToSessionListItem(session, displaySessionsWithSource.sessionsSourceId)).ToArray(),
                        }
                        );
                },
                onNewSession: (displaySessionWithSource) =>
                {
                    SendMessage(MessageType.NewSession,
                        new
                        {
                            sessionsSourceId = displaySessionWithSource.sessionsSourceId,
                            session = sessionExtensions.ConvertToSessionListItem(displaySessionWithSource.Session, displaySessionWithSource.sessionsSourceId),
                        }
                        );
                },
                onSessionUpdate: (displaySessionWithSource) =>
                {
                    SendMessage(MessageType.SessionUpdated,
                        new
                        {
                            sessionsSourceId = displaySessionWithSource.sessionsSourceId,
                            session = sessionExtensions.ConvertToSessionListItem(displaySessionWithSource.Session, displaySessionWithSource.sessionsSourceId),
                        }
                        );
                },

                onBufferedSnapshots: (localSnapshots) =>
                {
                    // Snapshots are forwarded as received, with no list-item conversion and no
                    // source id.
                    SendMessage(MessageType.BufferedSnapshots, localSnapshots);
                },
                onNewSnapshot: (newSnapshot) =>
                {
                    SendMessage(MessageType.NewSnapshot, newSnapshot);
                },
                onUpdatedSnapshot: (updatedSnapshot) =>
                {
                    SendMessage(MessageType.SnapshotUpdated, updatedSnapshot);
                }
            );

            try
            {
                // This is called without await, so receiving runs alongside the awaited send loop.
                ReceiveSocketData(webSocket);

                await SendWebSocketData(webSocket);
            }
            finally
            {
                // Runs once the send loop finishes or throws, which stops further callbacks to
                // this socket.
                await sessionDataService.Unsubscribe(subscriptionId);
            }
        }
    }

}
