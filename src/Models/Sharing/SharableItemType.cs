/*
 * Kinds of items that can be shared, each serialized under a kebab-case name. The composer members
 * serialize as "requests-collection", "requests-folder" and "request", without the composer
 * prefix.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models.Sharing
{
    public enum SharableItemType
    {
        [EnumMember(Value="session-snapshot")]
        SessionsSnapshot = 1,

        [EnumMember(Value="requests-collection")]
        ComposerRequestsCollection = 2,

        [EnumMember(Value="auto-responder-rules")]
        AutoResponderRules = 3,

        [EnumMember(Value="requests-folder")]
        ComposerRequestsFolder = 4,

        [EnumMember(Value="request")]
        ComposerRequest = 5,

        [EnumMember(Value="account")]
        Account = 6,
    }
}
