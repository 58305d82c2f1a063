// Stand-in for the outside capture engine: the transcoders' import and export, which the
// program's importer and exporter call for every format but the default one, and a copy of a
// session's response, which the raw inspector decodes so that the session itself stays as captured.

using System;
using System.Collections.Generic;

namespace Fiddler
{
    /// <summary>
    /// The registry holds no formats, so import gives no sessions and export writes nothing.
    /// </summary>
    public static class TranscoderRegistrySessionsExtensions
    {
        public static Session[] ImportSessions(this TranscoderRegistry registry, string format, Dictionary<string, object> options)
        {
            FiddlerApplication.Log.LogString($"No transcoder imports the format '{format}': no sessions imported.");
            return Array.Empty<Session>();
        }

        /// <summary>
        /// Returns false: nothing was exported.
        /// </summary>
        public static bool ExportSessions(this TranscoderRegistry registry, string format, Session[] sessions, Dictionary<string, object> options)
        {
            FiddlerApplication.Log.LogString($"No transcoder exports the format '{format}': {sessions.Length} sessions not exported.");
            return false;
        }
    }

    public static class SessionCopyExtensions
    {
        /// <summary>
        /// A new session with the same request, a copy of the response headers and the same
        /// response body; it has no id and no flags, and changing its response, for example with
        /// utilDecodeResponse, leaves the original session's response as it is. The request is
        /// shared, since nothing changes it.
        /// </summary>
        public static Session CopyMessages(this Session session)
        {
            HTTPResponseHeaders responseHeaders = null;
            if (session.oResponse.headers != null)
            {
                responseHeaders = new HTTPResponseHeaders
                {
                    HttpVersion = session.oResponse.headers.HttpVersion,
                    StatusCode = session.oResponse.headers.StatusCode,
                    StatusText = session.oResponse.headers.StatusText
                };
                CopyHeaderLines(session.oResponse.headers, responseHeaders);
            }

            return new Session(
                session.oRequest,
                new ServerResponse { headers = responseHeaders, Body = session.oResponse.Body });
        }

        private static void CopyHeaderLines(HTTPHeaders source, HTTPHeaders target)
        {
            foreach (KeyValuePair<string, string> item in source.Items)
            {
                target.Add(item.Key, item.Value);
            }
        }
    }
}
