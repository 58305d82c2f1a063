/*
 * Holds three proxy configuration strings (PAC script, proxy rules and bypass rules), serialized
 * by MessagePack under camel-case string keys.
 */
using MessagePack;
using Newtonsoft.Json;

namespace Fiddler.WebUi.Models.Proxy
{
    [MessagePackObject()]
    public class ElectronSessionProxySettings
    {
        [Key("pacScript")]
        public string PacScript { get; set; }
            
        [Key("proxyRules")]
        public string ProxyRules { get; set; }
            
        [Key("proxyBypassRules")]
        public string ProxyBypassRules { get; set; }
    }
}
