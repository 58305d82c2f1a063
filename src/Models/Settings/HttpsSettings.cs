/*
 * Holds the HTTPS decryption and server-certificate-error flags for MessagePack, and Clone returns
 * a new instance copying both.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class HttpsSettings : System.ICloneable
    {
        [Key("decryptHttpsTraffic")]
        public bool DecryptHttpsTraffic { get; set; }

        [Key("ignoreServerCertErrors")]
        public bool IgnoreServerCertErrors { get; set; }

        /// <summary>
        /// Both fields are value types, so this copy shares nothing with the source.
        /// </summary>
        public object Clone()
        {
            return new HttpsSettings
            {
                DecryptHttpsTraffic = this.DecryptHttpsTraffic,
                IgnoreServerCertErrors = this.IgnoreServerCertErrors
            };
        }
    }
}
