using System;
using System.Linq;
using System.Text;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.Inspectors
{
    /// <summary>
    /// Returns a whole request or response of a captured session, headers and body, as text for
    /// display: in full or cut at the truncation length, as captured or decoded.
    /// </summary>
    public class RawInspector
    {
        private readonly SessionDataService sessions;

        public RawInspector(SessionDataService sessions)
        {
            this.sessions = sessions;
        }

        /// <summary>
        /// The engine decodes responses only, so a decoded request is the request as captured.
        /// </summary>
        public HttpMessageWithMetadata GetSessionRequestRaw(Guid sessionsSourceId, int sessionId, bool truncated, bool decoded, bool headersOnly)
        {
            // Returns null when the session or its core session cannot be found.
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;

            var headers = session.RequestHeaders == null ? String.Empty : session.RequestHeaders.ToString(true, true, true);
            return GetHttpMessageRaw(headers, session.RequestBody, truncated, headersOnly);
        }

        /// <summary>
        /// Decoding is done on a copy, so the session keeps its response as captured. A response
        /// that cannot be decoded is shown as captured.
        /// </summary>
        public HttpMessageWithMetadata GetSessionResponseRaw(Guid sessionsSourceId, int sessionId, bool truncated, bool decoded, bool headersOnly)
        {
            var session = sessions.GetSessionById(sessionsSourceId, sessionId)?.CoreSession;
            if (session == null) return null;

            if (decoded)
            {
                session = session.CopyMessages();
                session.utilDecodeResponse(true);
            }

            var headers = session.ResponseHeaders == null ? String.Empty : session.ResponseHeaders.ToString(true, true);
            return GetHttpMessageRaw(headers, session.ResponseBody, truncated, headersOnly);
        }

        /// <summary>
        /// The headers, with their first line and the empty line that ends them, followed by the
        /// body unless only the headers are asked for; the whole is cut like a body.
        /// </summary>
        private HttpMessageWithMetadata GetHttpMessageRaw(string headers, byte[] body, bool truncated, bool headersOnly)
        {
            var headersBytes = Encoding.UTF8.GetBytes(headers);
            var raw = headersOnly ? headersBytes : headersBytes.Concat(body ?? Array.Empty<byte>()).ToArray();
            return BodyInspector.GetHttpMessageBody(raw, truncated);
        }
    }
}
