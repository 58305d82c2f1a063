/*
 * Holds the upstream gateway mode, proxy and bypass list for MessagePack, and Clone returns a
 * separate copy.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class GatewaySettings : System.ICloneable
    {
        [Key("mode")]
        public GatewayMode Mode { get; set; }

        [Key("proxy")]
        public string Proxy { get; set; }

        /// <summary>
        /// Starts as empty rather than null, so a newly built instance always has a bypass list;
        /// Clone copies whatever value it has, null included.
        /// </summary>
        [Key("bypassList")]
        public string BypassList { get; set; } = string.Empty;

        public object Clone()
        {
            return new GatewaySettings
            {
                Mode = this.Mode,
                Proxy = this.Proxy,
                BypassList = this.BypassList
            };
        }
    }
}
