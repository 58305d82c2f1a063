/*
 * Groups one session's request and response under its numeric id for MessagePack; the Request and
 * Response keys are capitalized, unlike sessionId.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Sessions
{
    [MessagePackObject]
    public class SessionDetails
    {
        [Key("sessionId")]
        public int SessionId { get; set; }

        [Key("Request")]
        public SessionRequest Request { get; set; }

        [Key("Response")]
        public SessionResponse Response { get; set; }
    }
}
