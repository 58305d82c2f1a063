/*
 * Carries one AutoResponder rule for MessagePack, keyed by the camel-case strings in its Key
 * attributes; it holds data only, with no behaviour.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.AutoResponder
{
    [MessagePackObject]
    public class AutoResponderRule
    {
        [Key("match")]
        public string Match { get; set; }

        [Key("action")]
        public string Action { get; set; }

        [Key("response")]
        public string Response { get; set; }

        /// <summary>
        /// Priority is nullable, so a rule can travel with no priority, while Latency falls back to
        /// 0.
        /// </summary>
        [Key("priority")]
        public int? Priority { get; set; }

        [Key("latency")]
        public int Latency { get; set; }

        [Key("isEnabled")]
        public bool IsEnabled { get; set; }

        [Key("groupId")]
        public string GroupId { get; set; }

        [Key("groupName")]
        public string GroupName { get; set; }

        [Key("groupOrder")]
        public string GroupOrder { get; set; }

        [Key("disableOnMatch")]
        public bool DisableOnMatch { get; set; }

        [Key("comment")]
        public string Comment { get; set; }
    }
}
