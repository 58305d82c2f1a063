/*
 * Gateway choice: use the system proxy, configure it manually, or use no proxy; the names
 * serialize in camelCase.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models.Settings
{
    public enum GatewayMode
    {
        [EnumMember(Value="useSystemProxy")]
        UseSystemProxy = 1,

        [EnumMember(Value="manualConfiguration")]
        ManualConfiguration = 2,

        [EnumMember(Value="noProxy")]
        NoProxy = 3,
    }
}
