/*
 * Holds a user's old unique ids and the user id to use for settings, written under the same
 * lower-camel names by both Json.NET and MessagePack.
 */
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Users
{
    [MessagePackObject]
    public class UserMigrationInfo
    {
        [JsonProperty(PropertyName = "oldUniqueIds")]
        [Key("oldUniqueIds")]
        public string[] OldUniqueIds { get; set; }

        [JsonProperty(PropertyName = "userIdForSettings")]
        [Key("userIdForSettings")]
        public string UserIdForSettings { get; set; }
    }
}
