/*
 * Colors for marking sessions, numbered in steps of 20 from None at 0 up to Purple at 140. Each
 * one serializes as an eight-digit hex color string instead of its name.
 */
using System.Runtime.Serialization;

namespace Fiddler.WebUi.Models.Sessions
{
    public enum SessionMarkType
    {
        [EnumMember(Value = "#00000000")]
        None = 0,

        [EnumMember(Value = "#80818182")]
        Strikeout = 20,

        [EnumMember(Value = "#80f28b82")]
        Red = 40,

        [EnumMember(Value = "#808ab4f8")]
        Blue = 60,

        [EnumMember(Value = "#80fdd663")]
        Gold = 80,

        [EnumMember(Value = "#80a8d5ab")]
        Green = 100,

        [EnumMember(Value = "#80fabe89")]
        Orange = 120,

        [EnumMember(Value = "#80d6aef1")]
        Purple = 140
    }
}
