using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Scripting
{
    /// <summary>
    /// A snippet file: Id is its file name, Name the file name without its extension.
    /// </summary>
    [MessagePackObject]
    public class SnippetMetadata
    {
        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; }
    }
}
