/*
 * Holds the composer's redirect-following flag for MessagePack, and Clone returns a new instance
 * with that flag copied, so the copy can change independently.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class ComposerSettings : System.ICloneable
    {
        [Key("followRedirects")]
        public bool FollowRedirects { get; set; }

        public object Clone()
        {
            return new ComposerSettings
            {
                FollowRedirects = this.FollowRedirects
            };
        }
    }
}
