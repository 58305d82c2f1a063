/*
 * Converts between session mark types and "#RRGGBB" color strings. The constructor builds the
 * type-to-hex table from System.Drawing colors and then inverts it for reverse lookups.
 * GetHexColor returns black for any type outside the six colors. GetMarkType first tries the input
 * as an enum name or number and only then as a hex string.
 */
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Interfaces;

using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Fiddler.WebUi.Services.Sessions.SessionUtilities
{
    public class MarkSessionUtils : IMarkSessionUtils
    {
        private readonly Dictionary<SessionMarkType, string> markTypeToHex;
        private readonly Dictionary<string, SessionMarkType> hexToMarkType;

        public MarkSessionUtils()
        {
            markTypeToHex = new()
            {
                { SessionMarkType.Blue, HexConverter(Color.Blue) },
                { SessionMarkType.Gold, HexConverter(Color.Gold) },
                { SessionMarkType.Green, HexConverter(Color.Green) },
                { SessionMarkType.Orange, HexConverter(Color.Orange) },
                { SessionMarkType.Purple, HexConverter(Color.Purple) },
                { SessionMarkType.Red, HexConverter(Color.Red) },
            };

            // ToDictionary throws on duplicate keys, so this inversion only works while the six
            // colors produce distinct hex strings.
            hexToMarkType = markTypeToHex.ToDictionary(i => i.Value, i => i.Key);
        }

        public string GetHexColor(SessionMarkType markType)
        {
            var hexValue = HexConverter(Color.Black);
            if (markTypeToHex.ContainsKey(markType))
            {
                hexValue = markTypeToHex[markType];
            }

            return hexValue;
        }

        public SessionMarkType GetMarkType(string color)
        {
            var enumColorFound = SessionMarkType.None;
            // "Red" parses here directly, while "#FF0000" fails the parse and is resolved through
            // the hex table. That lookup is case-sensitive, so "#ff0000" matches nothing.
            var isEnumColor = System.Enum.TryParse(color, out enumColorFound);
            if (!isEnumColor && hexToMarkType.ContainsKey(color))
            {
                enumColorFound = hexToMarkType[color];
            }

            return enumColorFound;
        }

        private static string HexConverter(Color c)
        {
            // The alpha channel is dropped and each channel becomes two uppercase hex digits, for
            // example Color.Red gives "#FF0000".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }
    }
}
