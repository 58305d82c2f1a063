/*
 * Pairs one display session with the string id of its sessions source. Both are set only in the
 * constructor.
 */
namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    public class DisplaySessionWithSource
    {
        public DisplaySessionWithSource(string sessionsSourceId, DisplaySession session)
        {
            this.sessionsSourceId = sessionsSourceId;
            this.Session = session;
        }

        public string sessionsSourceId { get; }
        public DisplaySession Session { get; }
    }
}
