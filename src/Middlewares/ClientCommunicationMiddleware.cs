/*
 * Serves the client web socket endpoint and acts as the channel through which the client
 * communication service talks to connected clients. Each accepted socket registers this instance
 * as the service's channel and then runs the base class receive and send loops. Outgoing messages
 * pass through Send to the base class. Each incoming JSON text is deserialized into a message with
 * a string payload and raised through Received. All sockets share one open-connection counter, so
 * the channel is cleared only after the last socket finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.WebSockets;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Middlewares
{
    internal class ClientCommunicationMiddleware : BiDirectionalWebSocketMiddlerwareBase, ICommunicationChannel<object, string>
    {
        private readonly IClientCommunicationService clientCommunicationService;
        /// <summary>
        /// All connections share this counter, and it changes only through Interlocked because
        /// Invoke can run for several sockets at once.
        /// </summary>
        private int openConnections;

        public ClientCommunicationMiddleware(
            RequestDelegate next,
            ISerializer serializer,
            IStringEncoder stringEncoder,
            ILogger<WebSocketWrapper> logger,
            IClientCommunicationService clientCommunicationService)
            : base(next, serializer, stringEncoder, logger)
        {
            this.clientCommunicationService = clientCommunicationService;
        }

        public event EventHandler<MessageWithPayload<string>> Received;

        public void Send(MessageWithPayload<object> message)
        {
            base.Send(message);
        }

        protected override void HandleReceivedData(string json)
        {
            // The payload stays a raw string here. Received may have no subscribers, and then the
            // message is dropped.
            MessageWithPayload<string> message = this.serializer.Deserialize<MessageWithPayload<string>>(json);
            this.Received?.Invoke(this, message);
        }

        /// <summary>
        /// Receiving starts without waiting. The channel stays registered until the sending loop
        /// of the last open connection ends, then is cleared. Connections share the channel.
        /// </summary>
        protected override async Task Invoke(IWebSocket webSocket)
        {
            Interlocked.Increment(ref this.openConnections);
            this.clientCommunicationService.CommunicationChannel = this;

            try
            {
                ReceiveSocketData(webSocket);
                await SendWebSocketData(webSocket);
            }
            finally
            {
                if (Interlocked.Decrement(ref this.openConnections) == 0)
                {
                    this.clientCommunicationService.CommunicationChannel = null;
                }
            }
        }
    }
}
