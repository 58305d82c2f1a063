using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Sessions
{
    /// <summary>
    /// One row of the sessions list: its display id and the captured session behind it, which is
    /// never serialized.
    /// </summary>
    [MessagePackObject]
    public class SessionListItem
    {
        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public int Id { get; set; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public Session CoreSession { get; set; }
    }
}
