/*
 * Holds a settable communication channel that sends T and receives K payloads.
 */
using Fiddler.WebUi.Middlewares;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IMessagesService<T, K>
    {
        ICommunicationChannel<T, K> CommunicationChannel { get; set; }
    }
}
