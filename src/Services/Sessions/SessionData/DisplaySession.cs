/*
 * Wraps a session with a display id fixed at construction and a filtered flag; the session and the
 * flag can both be changed.
 */
namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    public class DisplaySession
    {
        public DisplaySession(int displayId, Session session, bool isFiltered)
        {
            DisplayId = displayId;
            this.Session = session;
            IsFiltered = isFiltered;
        }

        public int DisplayId { get; }
        public Session Session { get; set; }
        public bool IsFiltered { get; set; }
    }
}
