/*
 * Carries one cookie's attributes, mostly as strings, for MessagePack serialization, each under
 * the lower-camel key named in its Key attribute.
 */
using MessagePack;

namespace Fiddler.WebUi.Models
{
    [MessagePackObject]
    public class Cookie
    {
        [Key("key")]
        public string Key { get; set; }

        [Key("value")]
        public string Value { get; set; }

        [Key("expires")]
        public string Expires { get; set; }

        [Key("maxAge")]
        public string MaxAge { get; set; }

        [Key("domain")]
        public string Domain { get; set; }

        [Key("path")]
        public string Path { get; set; }

        /// <summary>
        /// Secure and HttpOnly are nullable, so a null value stays distinct from an explicit false.
        /// </summary>
        [Key("secure")]
        public bool? Secure { get; set; }

        [Key("httpOnly")]
        public bool? HttpOnly { get; set; }

        [Key("sameSite")]
        public string SameSite { get; set; }
    }
}
