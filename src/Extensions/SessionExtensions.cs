using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Extensions
{
    /// <summary>
    /// Conversions of sessions into the shapes the page receives.
    /// </summary>
    public class SessionExtensions
    {
        /// <summary>
        /// The list item carries the display id and the core session; the source id is not part of
        /// the item, the messages carry it beside it.
        /// </summary>
        public SessionListItem ConvertToSessionListItem(DisplaySession displaySession, string sessionsSourceId)
        {
            return new SessionListItem
            {
                Id = displaySession.DisplayId,
                CoreSession = displaySession.Session,
            };
        }
    }
}
