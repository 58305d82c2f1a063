/*
 * Looks up a captured session by source id and numeric id and returns its request or response
 * headers as text wrapped in HttpMessageWithMetadata. Both public methods return null when the
 * session or its core session is missing. Both share one helper that turns absent headers into an
 * empty string and replaces NUL characters.
 */
using System;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.Inspectors
{
    public class HeadersInspector
    {
        readonly SessionDataService sessions;

        public HeadersInspector(SessionDataService sessions)
        {
            this.sessions = sessions;
        }

        public HttpMessageWithMetadata GetSessionRequestHeaders(Guid sessionsSourceId, int sessionId)
        {
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;
            return GetHttpMessageRaw(session.RequestHeaders, () => session.RequestHeaders.ToString(true, false, true));
        }

        public HttpMessageWithMetadata GetSessionResponseHeaders(Guid sessionsSourceId, int sessionId)
        {
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;

            return GetHttpMessageRaw(session.ResponseHeaders, () => session.ResponseHeaders.ToString(true, false));
        }

        HttpMessageWithMetadata GetHttpMessageRaw(HTTPHeaders httpHeaders, Func<string> httpHeadersToString)
        {
            // The formatter delegate runs only when headers exist, so absent headers yield an
            // empty string rather than null.
            var headers = httpHeaders == null ? String.Empty : httpHeadersToString();
            // NUL characters become U+FFFD, so the returned text contains none.
            var headersData = headers.Replace('\0', '\ufffd');
            return new HttpMessageWithMetadata(headersData);
        }
    }
}
