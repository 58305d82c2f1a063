using System;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Scripting
{
    /// <summary>
    /// A file attached for use in scripts. Path is absolute or relative to the attachments folder.
    /// </summary>
    [MessagePackObject]
    public class Attachment
    {
        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "path")]
        [Key("path")]
        public string Path { get; set; }
    }
}
