using System;
using System.Text;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.Inspectors
{
    /// <summary>
    /// Returns the request or response body of a captured session as text for display, in full or
    /// cut at the truncation length.
    /// </summary>
    public class BodyInspector
    {
        private readonly SessionDataService sessions;

        public BodyInspector(SessionDataService sessions)
        {
            this.sessions = sessions;
        }

        public HttpMessageWithMetadata GetSessionRequestBody(Guid sessionsSourceId, int sessionId, bool truncated)
        {
            // Returns null when the session or its core session cannot be found.
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;

            return GetHttpMessageBody(session.RequestBody, truncated);
        }

        public HttpMessageWithMetadata GetSessionResponseBody(Guid sessionsSourceId, int sessionId, bool truncated)
        {
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;

            return GetHttpMessageBody(session.ResponseBody, truncated);
        }

        /// <summary>
        /// The body is cut at Configuration.TruncatedHttpMessageLength bytes only when truncation
        /// is asked for and the body is longer. The bytes are read as UTF-8, and NUL characters
        /// become U+FFFD as in the headers inspector.
        /// </summary>
        internal static HttpMessageWithMetadata GetHttpMessageBody(byte[] body, bool truncated)
        {
            body = body ?? Array.Empty<byte>();
            var isTruncated = truncated && body.Length > Configuration.TruncatedHttpMessageLength;
            var length = isTruncated ? Configuration.TruncatedHttpMessageLength : body.Length;

            var bodyData = Encoding.UTF8.GetString(body, 0, length).Replace('\0', '\ufffd');
            return new HttpMessageWithMetadata(bodyData, isTruncated);
        }
    }
}
