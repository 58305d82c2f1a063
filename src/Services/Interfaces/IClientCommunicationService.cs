/*
 * Client messaging service that sends typed messages with any payload object and raises Received
 * with string payloads.
 */
using System;
using Fiddler.WebUi.Models;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IClientCommunicationService : IMessagesService<object, string>
    {
        event EventHandler<MessageWithPayload<string>> Received;
        void SendMessage(MessageType type, object messageData);
    }
}
