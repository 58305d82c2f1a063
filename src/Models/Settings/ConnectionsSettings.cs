/*
 * Holds the proxy listener's connection options for MessagePack, and Clone returns a separate
 * instance with every field copied.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class ConnectionsSettings : System.ICloneable
    {
        /// <summary>
        /// As a ushort, the port can only hold values from 0 to 65535.
        /// </summary>
        [Key("listenPort")]
        public ushort ListenPort { get; set; }

        [Key("registerAsSystemProxyOnStartup")]
        public bool RegisterAsSystemProxyOnStartup { get; set; }

        [Key("allowRemoteComputersToConnect")]
        public bool AllowRemoteComputersToConnect { get; set; }

        [Key("hostsThatBypassFiddler")]
        public string HostsThatBypassFiddler { get; set; }
        
        /// <summary>
        /// The bypass string is shared with the copy by reference, which cannot leak edits because
        /// strings are immutable.
        /// </summary>
        public object Clone()
        {
            return new ConnectionsSettings
            {
                ListenPort = this.ListenPort,
                RegisterAsSystemProxyOnStartup = this.RegisterAsSystemProxyOnStartup,
                AllowRemoteComputersToConnect = this.AllowRemoteComputersToConnect,
                HostsThatBypassFiddler = this.HostsThatBypassFiddler
            };
        }
    }
}
