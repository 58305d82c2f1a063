using System;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Composer
{
    /// <summary>
    /// Base class to enforce API consistency between Folder and Request types couples with some small cross-cutting concerns
    /// </summary>
    [MessagePackObject]
    public class PersistedComposerItemBase
    {
        /// <summary>
        /// Id, Name and Description use the same lowercase keys in JSON and MessagePack, so both
        /// wire formats stay aligned.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; } = String.Empty;

        [JsonProperty(PropertyName = "description")]
        [Key("description")]
        public string Description { get; set; } = String.Empty;

        /// <summary>
        /// CreatedAt and ModifiedAt are never serialized; they start at the Unix epoch so an item
        /// that was never loaded still has a defined time.
        /// </summary>
        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public DateTime CreatedAt { get; set; } = DateTime.UnixEpoch;

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public DateTime ModifiedAt { get; set; } = DateTime.UnixEpoch;
    }
}
