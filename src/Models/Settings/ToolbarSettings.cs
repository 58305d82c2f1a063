/*
 * Two toolbar switches, decode and stream, saved with MessagePack and able to copy themselves.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class ToolbarSettings : System.ICloneable
    {
        [Key("decode")]
        public bool Decode { get; set; }

        [Key("stream")]
        public bool Stream { get; set; }

        /// <summary>
        /// Both fields are bool values, so the copy is fully independent of the source.
        /// </summary>
        public object Clone()
        {
            return new ToolbarSettings
            {
                Decode = this.Decode,
                Stream = this.Stream
            };
        }
    }
}
