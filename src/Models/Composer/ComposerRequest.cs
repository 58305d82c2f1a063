using System;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Composer
{
    /// <summary>
    /// The content of a composer request: header holds the raw request text that the composer
    /// parses and executes. Id is the id of the stored request it belongs to.
    /// </summary>
    [MessagePackObject]
    public class ComposerRequest
    {
        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "header")]
        [Key("header")]
        public string header { get; set; }
    }
}
