using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Composer
{
    /// <summary>
    /// A composer collection with its contents nested: the top-level folders (each holding its
    /// own folders and requests) and the top-level requests.
    /// </summary>
    [MessagePackObject]
    public class ComposerCollectionTreeMetadata : ComposerCollectionMetadata
    {
        [JsonProperty(PropertyName = "folders")]
        [Key("folders")]
        public List<FolderMetadata> Folders { get; set; } = new List<FolderMetadata>();

        [JsonProperty(PropertyName = "requests")]
        [Key("requests")]
        public List<RequestMetadata> Requests { get; set; } = new List<RequestMetadata>();
    }
}
