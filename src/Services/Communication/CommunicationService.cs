using System.Collections.Generic;
using Fiddler.WebUi.Middlewares;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Communication
{
    /// <summary>
    /// Talks to the browser over the channel that a web socket middleware sets while it is
    /// connected. Messages sent while no channel is set are buffered and go out, in order, as soon
    /// as one is set.
    /// </summary>
    internal abstract class CommunicationService<S, R> : IMessagesService<S, R>
    {
        protected readonly List<MessageWithPayload<S>> bufferedMessages = new List<MessageWithPayload<S>>();

        private ICommunicationChannel<S, R> communicationChannel;

        public ICommunicationChannel<S, R> CommunicationChannel
        {
            get => this.communicationChannel;
            set
            {
                if (this.communicationChannel != null)
                {
                    this.communicationChannel.Received -= this.OnMessageReceived;
                }

                this.communicationChannel = value;
                if (value == null)
                {
                    return;
                }

                value.Received += this.OnMessageReceived;
                foreach (var message in this.bufferedMessages)
                {
                    value.Send(message);
                }
                this.bufferedMessages.Clear();
            }
        }

        /// <summary>
        /// Sends the message, or buffers it while no channel is set.
        /// </summary>
        protected void Send(MessageWithPayload<S> message)
        {
            if (this.CommunicationChannel == null)
            {
                this.bufferedMessages.Add(message);
            }
            else
            {
                this.CommunicationChannel.Send(message);
            }
        }

        protected abstract void OnMessageReceived(object sender, MessageWithPayload<R> e);
    }
}
