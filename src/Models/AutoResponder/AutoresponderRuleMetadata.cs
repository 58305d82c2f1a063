/*
 * Holds one auto-responder rule: a name, an id and an expression, with the same keys for JSON and
 * MessagePack.
 */
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Autoresponder
{
    /// <summary>
    /// A named rule expression; EMPTY stands for "no rule".
    /// </summary>
    [MessagePackObject]
    public class AutoresponderRuleMetadata
    {
        /// <summary>
        /// One shared instance whose three strings are empty, not null. Every use of EMPTY refers
        /// to this same object.
        /// </summary>
        public static readonly AutoresponderRuleMetadata EMPTY = new AutoresponderRuleMetadata(string.Empty, string.Empty, string.Empty);

        /// <summary>
        /// Lets the serializers create an empty rule before filling it in by key.
        /// </summary>
        public AutoresponderRuleMetadata()
        {

        }

        public AutoresponderRuleMetadata(string name, string id, string expression)
        {
            Name = name;
            Id = id;
            Expression = expression;
        }

        [JsonProperty(PropertyName = "name")]
        [Key("name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "id")]
        [Key("id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "expression")]
        [Key("expression")]
        public string Expression { get; set; }
    }
}
