using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// One change of a data item streamed to the client: the item, what happened to it and where
    /// the change came from.
    /// </summary>
    [MessagePackObject]
    public class DataUpdate<T>
    {
        [JsonProperty(PropertyName = "data")]
        [Key("data")]
        public T Data { get; set; }

        [JsonProperty(PropertyName = "operation")]
        [Key("operation")]
        public UpdateOperation Operation { get; set; }

        [JsonProperty(PropertyName = "source")]
        [Key("source")]
        public DataUpdateSource Source { get; set; }

        public DataUpdate(T data, UpdateOperation operation = UpdateOperation.Created, DataUpdateSource source = DataUpdateSource.Local)
        {
            Data = data;
            Operation = operation;
            Source = source;
        }
    }
}
