using System;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Communication
{
    /// <summary>
    /// The general message channel to the browser: sends typed messages and raises Received for
    /// each message that the browser sends.
    /// </summary>
    internal class ClientCommunicationService : CommunicationService<object, string>, IClientCommunicationService
    {
        public event EventHandler<MessageWithPayload<string>> Received;

        public void SendMessage(MessageType type, object messageData)
        {
            this.Send(new MessageWithPayload<object>(type, messageData));
        }

        protected override void OnMessageReceived(object sender, MessageWithPayload<string> e)
        {
            this.Received?.Invoke(sender, e);
        }
    }
}
