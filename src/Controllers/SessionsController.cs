/*
 * Serves HTTP GET endpoints that return one captured session's request or response as headers,
 * body or raw text, either in full or truncated, and for raw text also decoded. Each action parses
 * the route's sessionsSourceId as a Guid and passes it, with the session id, to one of three
 * inspectors. The inspector call is wrapped in a delegate and handed to GetHttpMessageRaw.
 * GetHttpMessageRaw runs the delegate and turns a null result into 404 Not Found and any other
 * result into JSON.
 */
using System;
using Fiddler.WebUi.Services.Inspectors;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    public class SessionsController : ApiBaseController
    {
        private readonly HeadersInspector headersInspector;

        private readonly BodyInspector bodyInspector;

        private readonly RawInspector rawInspector;

        private readonly SessionDataService sessionDataService;

        /// <summary>
        /// Stores the services passed in; each action uses one of the three inspectors.
        /// </summary>
        public SessionsController(HeadersInspector headersInspector, BodyInspector bodyInspector, RawInspector rawInspector, SessionDataService sessionDataService)
        {
            this.headersInspector = headersInspector;
            this.bodyInspector = bodyInspector;
            this.rawInspector = rawInspector;
            this.sessionDataService = sessionDataService;
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Headers")]
        public IActionResult GetSessionRequestHeaders(string sessionsSourceId, int sessionId)
        {
            // The lambda defers both Guid.Parse and the inspector call until GetHttpMessageRaw
            // invokes it; Guid.Parse throws FormatException when sessionsSourceId is not a valid
            // GUID, so such a request never reaches the inspector.
            return this.GetHttpMessageRaw(() => this.headersInspector.GetSessionRequestHeaders(Guid.Parse(sessionsSourceId), sessionId));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Headers")]
        public IActionResult GetSessionResponseHeaders(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.headersInspector.GetSessionResponseHeaders(Guid.Parse(sessionsSourceId), sessionId));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Body")]
        public IActionResult GetSessionRequestBody(string sessionsSourceId, int sessionId)
        {
            // The last argument is false here and true in the matching Truncated route, which is
            // the only difference between the two body endpoints of each direction.
            return this.GetHttpMessageRaw(() => this.bodyInspector.GetSessionRequestBody(Guid.Parse(sessionsSourceId), sessionId, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Body")]
        public IActionResult GetSessionResponseBody(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.bodyInspector.GetSessionResponseBody(Guid.Parse(sessionsSourceId), sessionId, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Body/Truncated")]
        public IActionResult GetTruncatedSessionRequestBody(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.bodyInspector.GetSessionRequestBody(Guid.Parse(sessionsSourceId), sessionId, true));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Body/Truncated")]
        public IActionResult GetTruncatedSessionResponseBody(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.bodyInspector.GetSessionResponseBody(Guid.Parse(sessionsSourceId), sessionId, true));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Raw")]
        public IActionResult GetSessionRequestRaw(string sessionsSourceId, int sessionId)
        {
            // Raw lookups take three flags. The first is true only in the Truncated routes, the
            // second is true only in the Decoded routes, and the third is false in every route of
            // this controller. For example, Request/Raw/Truncated/Decoded passes true, true,
            // false.
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionRequestRaw(Guid.Parse(sessionsSourceId), sessionId, false, false, false));
        }
        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Raw/Decoded")]
        public IActionResult GetSessionRequestRawDecoded(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionRequestRaw(Guid.Parse(sessionsSourceId), sessionId, false, true, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Raw")]
        public IActionResult GetSessionResponseRaw(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionResponseRaw(Guid.Parse(sessionsSourceId), sessionId, false, false, false));
        }
        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Raw/Decoded")]
        public IActionResult GetSessionResponseRawDecoded(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionResponseRaw(Guid.Parse(sessionsSourceId), sessionId, false, true, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Raw/Truncated")]
        public IActionResult GetTruncatedSessionRequestRaw(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionRequestRaw(Guid.Parse(sessionsSourceId), sessionId, true, false, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Raw/Truncated")]
        public IActionResult GetTruncatedSessionResponseRaw(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionResponseRaw(Guid.Parse(sessionsSourceId), sessionId, true, false, false));
        }
        [HttpGet("{sessionsSourceId}/{sessionId}/Request/Raw/Truncated/Decoded")]
        public IActionResult GetTruncatedSessionRequestRawDecoded(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionRequestRaw(Guid.Parse(sessionsSourceId), sessionId, true, true, false));
        }

        [HttpGet("{sessionsSourceId}/{sessionId}/Response/Raw/Truncated/Decoded")]
        public IActionResult GetTruncatedSessionResponseRawDecoded(string sessionsSourceId, int sessionId)
        {
            return this.GetHttpMessageRaw(() => this.rawInspector.GetSessionResponseRaw(Guid.Parse(sessionsSourceId), sessionId, true, true, false));
        }

        /// <summary>
        /// Invokes the lookup exactly once and maps its result. A null HttpMessageWithMetadata
        /// becomes 404 Not Found, and anything else is serialized as a JSON response. Exceptions
        /// thrown by the lookup, including those from Guid.Parse, are not caught here.
        /// </summary>
        private IActionResult GetHttpMessageRaw(Func<Models.HttpMessageWithMetadata> getHttpMessageRaw)
        {
            var httpMessageWithMetadata = getHttpMessageRaw.Invoke();
            if(httpMessageWithMetadata == null)
            {
                return this.NotFound();
            }
            return this.Json(httpMessageWithMetadata);
        }
    }
}
