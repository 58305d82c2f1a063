/*
 * Pairs a sequence of display sessions with the string id of their sessions source. The sequence
 * reference is stored as given, without copying.
 */
using System.Collections.Generic;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    public class DisplaySessionsWithSource
    {
        public DisplaySessionsWithSource(string sessionsSourceId, IEnumerable<DisplaySession> sessions)
        {
            this.sessionsSourceId = sessionsSourceId;
            this.Sessions = sessions;
        }

        public string sessionsSourceId { get; }
        public IEnumerable<DisplaySession> Sessions { get; }
    }
}
