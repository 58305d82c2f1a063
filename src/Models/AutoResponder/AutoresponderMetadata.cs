/*
 * Describes one auto-responder entry so that it can be written and read both as JSON and as
 * MessagePack, under the same camelCase key names.
 */
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Autoresponder
{
    /// <summary>
    /// An auto-responder entry as the patterns folder lists it: how the response is given and the
    /// rules that match the request and shape the response.
    /// </summary>
    [MessagePackObject]
    public class AutoresponderMetadata
    {
        /// <summary>
        /// The serializers need this constructor: they create the object empty and then set each
        /// property by its key.
        /// </summary>
        public AutoresponderMetadata()
        {

        }

        /// <summary>
        /// Copies the arguments as given, with no checks, so null strings or null rules stay null.
        /// </summary>
        public AutoresponderMetadata(string description, string id, string name, ResponseType responseType,
            string source, AutoresponderRuleMetadata requestRule, AutoresponderRuleMetadata responseRule)
        {
            Description = description;
            Id = id;
            Name = name;
            ResponseType = responseType;
            Source = source;
            RequestRule = requestRule;
            ResponseRule = responseRule;
        }

        /// <summary>
        /// Each key must stay the same in both attributes and must not change over time, because
        /// stored or sent data is looked up by these names in both formats.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        [Key("description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "responseType")]
        [Key("responseType")]
        public ResponseType ResponseType { get; set; }

        [JsonProperty(PropertyName = "source")]
        [Key("source")]
        public string Source { get; set; }

        [JsonProperty(PropertyName = "requestRule")]
        [Key("requestRule")]
        public AutoresponderRuleMetadata RequestRule { get; set; }

        [JsonProperty(PropertyName = "responseRule")]
        [Key("responseRule")]
        public AutoresponderRuleMetadata ResponseRule { get; set; }
    }
}
