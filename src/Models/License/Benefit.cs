/*
 * Holds one license benefit line (description, extra info, exceeded flag, icon and class string),
 * serialized by MessagePack under string keys.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.License
{
    [MessagePackObject()]
    public class Benefit
    {
        [Key("description")]
        public string Description { get; set; }

        [Key("info")]
        public string Info { get; set; }

        [Key("exceeded")]
        public bool Exceeded { get; set; }

        [Key("icon")]
        public string Icon { get; set; }

        [Key("class")]
        public string Class { get; set; }

        public Benefit()
        {
        }

        /// <summary>
        /// Omitted arguments give a non-exceeded benefit with icon "check" and class
        /// "text-success"; the parameter c fills Class.
        /// </summary>
        public Benefit(string description, string info = null, bool exceeded = false, string icon = "check", string c = "text-success")
        {
            Description = description;
            Info = info;
            Exceeded = exceeded;
            Icon = icon;
            Class = c;
        }
    }
}
