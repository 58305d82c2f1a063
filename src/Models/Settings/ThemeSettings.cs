/*
 * Keeps the look of the interface as five strings, saved with MessagePack under string keys, and
 * can copy itself.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Settings
{
    [MessagePackObject]
    public class ThemeSettings : System.ICloneable
    {
        [Key("name")]
        public string Name { get; set; }

        [Key("theme")]
        public string Theme { get; set; }

        [Key("background")]
        public string Background { get; set; }

        [Key("color")]
        public string Color { get; set; }

        [Key("accent")]
        public string Accent { get; set; }

        /// <summary>
        /// Builds a new object field by field. Strings are immutable, so the copy shares no state
        /// that either side can change.
        /// </summary>
        public object Clone()
        {
            return new ThemeSettings
            {
                Name = this.Name,
                Theme = this.Theme,
                Background = this.Background,
                Color = this.Color,
                Accent = this.Accent
            };
        }
    }
}
