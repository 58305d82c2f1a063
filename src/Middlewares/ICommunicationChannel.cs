/*
 * A two-way channel that sends messages with S payloads and raises Received for incoming R
 * payloads.
 */
using System;
using Fiddler.WebUi.Models;

namespace Fiddler.WebUi.Middlewares
{
    public interface ICommunicationChannel<S, R>
    {
        event EventHandler<MessageWithPayload<R>> Received;

        void Send(MessageWithPayload<S> message);
    }
}
