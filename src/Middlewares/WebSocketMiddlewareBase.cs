/*
 * Middleware base that takes over WebSocket upgrade requests and passes all other requests down
 * the pipeline. For an upgrade it accepts the socket, wraps it, records the request's abort token
 * and hands the connection to the subclass's Invoke. Send and SendMessage serialize objects onto a
 * queue owned by the middleware instance, and SendWebSocketData drains that queue to a socket
 * until the connection closes or is aborted.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Services.WebSockets;
using Microsoft.AspNetCore.Http;

using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.Extensions.Logging;

using System.Net.WebSockets;

namespace Fiddler.WebUi.Middlewares;

internal abstract class WebSocketMiddlewareBase
{
    protected readonly IStringEncoder stringEncoder;
    protected readonly ISerializer serializer;
    private readonly RequestDelegate next;
    private readonly ILogger<WebSocketWrapper> logger;

    private BlockingCollection<string> sendQueue;

    /// <summary>
    /// The token of the connection whose handler runs in this flow; it is cancelled when the client goes away.
    /// </summary>
    private readonly AsyncLocal<CancellationToken> connectionAborted = new AsyncLocal<CancellationToken>();

    protected abstract Task Invoke(IWebSocket webSocket);

    public WebSocketMiddlewareBase(RequestDelegate next, ISerializer serializer, IStringEncoder stringEncoder, ILogger<WebSocketWrapper> logger)
    {
        this.next = next;
        this.serializer = serializer;
        this.stringEncoder = stringEncoder;
        this.logger = logger;

        this.sendQueue = new BlockingCollection<string>();
    }

    protected void Send(object obj)
    {
        var serialized = this.serializer.Serialize(obj);
        // Because the queue belongs to the middleware rather than to a connection, each item goes
        // to whichever SendWebSocketData loop takes it first.
        this.sendQueue.Add(serialized);
    }

    protected void SendMessage(MessageType messageType, object messagePayload)
    {
        var message = new MessageWithPayload(messageType, messagePayload);
        Send(message);
    }

    public void SendMessage(MessageType messageType)
    {
        var message = new Message(messageType);
        Send(message);
    }

    public async Task Invoke(HttpContext context)
    {
        if (context.WebSockets.IsWebSocketRequest)
        {
            var webSocket = await context.WebSockets.AcceptWebSocketAsync();
            var socket = new WebSocketWrapper(webSocket, this.logger);

            // AsyncLocal makes the token visible to SendWebSocketData when it runs in the flow
            // started by the following Invoke call. In a flow where it was never set, Take gets
            // CancellationToken.None and waits with no cancellation.
            this.connectionAborted.Value = context.RequestAborted;
            await Invoke(socket);
        }
        else
        {
            await this.next(context);
        }
    }

    protected async Task SendWebSocketData(IWebSocket webSocket)
    {
        while (true)
        {
            // Blocks the calling thread until something is queued, even inside this async method;
            // throws OperationCanceledException once the connection is aborted.
            var data = this.sendQueue.Take(this.connectionAborted.Value);
            // The item already taken is dropped when the socket is no longer open, and the loop
            // ends.
            if (webSocket.Status != ConnectionStatus.Open)
            {
                break;
            }

            await webSocket.SendAsync(this.stringEncoder.Encode(data));
        }
    }
}
