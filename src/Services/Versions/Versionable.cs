/*
 * Items whose versions IVersionsService tracks; Settings is the only member.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Services.Versions
{
    public enum Versionable
    {
        [EnumMember(Value="settings")]
        Settings,
    }
}
