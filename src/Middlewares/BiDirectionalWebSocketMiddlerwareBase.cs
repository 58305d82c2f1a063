using Fiddler.WebUi.Middlewares;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Fiddler.WebUi.Services.WebSockets;

namespace Fiddler.WebUi.Middlewares
{
    /// <summary>
    /// Base type for all server-to-client/client-to-server websocket middleware implementations
    /// </summary>
    internal abstract class BiDirectionalWebSocketMiddlerwareBase : WebSocketMiddlewareBase
    {
        /// <summary>
        /// Implementers should override this to handle data received from the client
        /// </summary>
        protected abstract void HandleReceivedData(string json);

        /// <summary>
        /// Adds a receive loop to the base websocket middleware for channels where the client also
        /// sends data.
        /// </summary>
        public BiDirectionalWebSocketMiddlerwareBase(
                RequestDelegate next,
                ISerializer serializer,
                IStringEncoder stringEncoder,
                ILogger<WebSocketWrapper> logger
            )
            : base(next, serializer, stringEncoder, logger)
        {

        }

        /// <summary>
        /// Initiates the receive loop for incoming data to the server from the client
        /// </summary>
        protected void ReceiveSocketData(IWebSocket webSocket)
        {
            // The loop runs as a task of its own that no caller awaits. An exception from a message
            // ends the loop and stays in that task, instead of being thrown on the thread pool.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    // The status is checked before each receive, so the loop ends once the socket
                    // leaves the Open state.
                    if (webSocket.Status != ConnectionStatus.Open)
                    {
                        break;
                    }

                    var receivedChunk = await webSocket.ReceiveAsync();
                    if (receivedChunk == null)
                    {
                        // Invoked on close etc, nothing to do
                        break;
                    }

                    // Assumption/limitation:
                    // Input is a string that represents a JSON serialized object
                    var decodedInput = stringEncoder.Decode(receivedChunk);

                    // Message handling is implementation-defined
                    HandleReceivedData(decodedInput);
                }
            });
        }
    }
}
