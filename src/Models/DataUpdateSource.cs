/*
 * Distinguishes local from cloud data updates; EnumMember gives their serialized names.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models
{
    public enum DataUpdateSource
    {
        [EnumMember(Value="local")]
        Local = 1,

        [EnumMember(Value="cloud")]
        Cloud = 2,
    }
}
