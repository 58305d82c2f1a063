/*
 * Minimal WebSocket abstraction: a connection status plus asynchronous receive and send of byte
 * arrays.
 */
using System.Threading.Tasks;
using Fiddler.WebUi.Services.WebSockets;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IWebSocket
    {
        ConnectionStatus Status { get; }
        Task<byte[]> ReceiveAsync();
        Task SendAsync(byte[] buffer);
    }
}
