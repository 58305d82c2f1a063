/*
 * MessagePack-serializable key/value row with a separator, description and selection flag; each
 * property is written under the lowercase string key in its Key attribute.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Composer
{
    [MessagePackObject()]
    public class KeyValue
    {
        [Key("key")]
        public string Key { get; set; }

        [Key("separator")]
        public string Separator { get; set; }

        [Key("value")]
        public string Value { get; set; }

        [Key("description")]
        public string Description { get; set; }

        [Key("selected")]
        public bool Selected { get; set; }
    }
}
