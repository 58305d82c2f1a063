namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// A web socket message that carries only its type.
    /// </summary>
    public class Message
    {
        public MessageType Type;

        public Message(MessageType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// A web socket message with an untyped payload, as the middlewares send it.
    /// </summary>
    public class MessageWithPayload : Message
    {
        public object payload;

        public MessageWithPayload(MessageType type, object payload) : base(type)
        {
            this.payload = payload;
        }
    }

    /// <summary>
    /// A web socket message whose payload has a known type, used by the communication channels.
    /// </summary>
    public class MessageWithPayload<T> : Message
    {
        public T payload;

        public MessageWithPayload(MessageType type, T payload) : base(type)
        {
            this.payload = payload;
        }
    }
}
