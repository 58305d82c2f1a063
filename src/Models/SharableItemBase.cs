using System.Collections.Generic;
using Fiddler.WebUi.Models.Composer;
using FiddlerBackendSDK.ConcurrencyHandling;
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models
{
    /// <summary>
    /// An item that can be shared with other users: who owns it and who else can see it.
    /// </summary>
    [MessagePackObject]
    public class SharableItemBase : PersistedComposerItemBase
    {
        [JsonProperty(PropertyName = "isShared")]
        [Key("isShared")]
        public bool IsShared { get; set; }

        [JsonProperty(PropertyName = "usersWithAccess")]
        [Key("usersWithAccess")]
        public List<string> UsersWithAccess { get; set; } = new List<string>();

        [JsonProperty(PropertyName = "owner")]
        [Key("owner")]
        public string Owner { get; set; }

        [JsonProperty(PropertyName = "currentUserEmail")]
        [Key("currentUserEmail")]
        public string CurrentUserEmail { get; set; }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore, IgnoreMember]
        public ConcurrencyToken ConcurrencyToken { get; set; }
    }
}
