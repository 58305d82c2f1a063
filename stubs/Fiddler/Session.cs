// Stand-in for the outside capture engine, written from the project's callers.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Fiddler
{
    /// <summary>
    /// One HTTP request and its response, with free-form flags.
    /// </summary>
    public class Session
    {
        private static int lastId;

        // No proxy, no automatic decompression and no redirects: the response is kept as the
        // server sent it.
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.None,
            AllowAutoRedirect = false,
            UseCookies = false
        });

        private SessionStates currentState = SessionStates.Created;

        /// <summary>
        /// Raised when ExecuteAsync has given a session its id, before the request is sent.
        /// </summary>
        public static event EventHandler<Session> SessionCreated;

        /// <summary>
        /// Raised when a session's response fields change.
        /// </summary>
        public static event EventHandler<Session> SessionFieldChanged;

        public event SessionStateHandler OnStateChanged;

        /// <summary>
        /// A session for the request; response may be null while there is none. The id stays 0
        /// until the session is executed.
        /// </summary>
        public Session(ClientRequest request, ServerResponse response)
        {
            oRequest = request;
            oResponse = response ?? new ServerResponse();
        }

        public int id { get; internal set; }

        public SessionStates state
        {
            get
            {
                return currentState;
            }
            internal set
            {
                SessionStates oldState = currentState;
                if (oldState == value)
                {
                    return;
                }

                currentState = value;
                OnStateChanged?.Invoke(oldState, value);
            }
        }

        /// <summary>
        /// Flags by name, without regard to letter case.
        /// </summary>
        public Dictionary<string, string> oFlags { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ClientRequest oRequest { get; }

        public ServerResponse oResponse { get; }

        /// <summary>
        /// The request line's absolute URL, or http:// plus the Host header plus the path.
        /// </summary>
        public string fullUrl => oRequest.headers?.GetFullUrl() ?? string.Empty;

        public string RequestMethod => oRequest.headers?.Method ?? string.Empty;

        /// <summary>
        /// The response status code, or 0 while there is no response.
        /// </summary>
        public int responseCode => oResponse.headers?.StatusCode ?? 0;

        public HTTPRequestHeaders RequestHeaders => oRequest.headers;

        /// <summary>
        /// Null while there is no response.
        /// </summary>
        public HTTPResponseHeaders ResponseHeaders => oResponse.headers;

        public byte[] RequestBody => oRequest.Body;

        public byte[] ResponseBody => oResponse.Body;

        /// <summary>
        /// Does nothing: nothing reads a session's bit flags, so the stand-in keeps none.
        /// </summary>
        public void SetBitFlag(SessionFlags flag, bool isSet)
        {
        }

        /// <summary>
        /// Does nothing: nothing reads which process a session came from, so the stand-in records
        /// none. The program's one call passes null.
        /// </summary>
        public void propagateProcessInfo(Session sourceSession)
        {
        }

        /// <summary>
        /// The response's Location resolved against fullUrl, or an empty string when there is no
        /// Location or it cannot be resolved.
        /// </summary>
        public string GetRedirectTargetURL()
        {
            string location = oResponse["Location"];
            if (string.IsNullOrEmpty(location))
            {
                return string.Empty;
            }

            if (Uri.TryCreate(fullUrl, UriKind.Absolute, out Uri baseUri) &&
                Uri.TryCreate(baseUri, location, out Uri target))
            {
                return target.AbsoluteUri;
            }

            return Uri.TryCreate(location, UriKind.Absolute, out Uri absolute) ? absolute.AbsoluteUri : string.Empty;
        }

        /// <summary>
        /// Gives the session a new id, raises SessionCreated and sends the request directly to its
        /// host. The response headers, body and code are filled in and the state ends in Done; on
        /// failure the session gets a 502 response and ends in Aborted. Never throws for a failed
        /// request. The program passes no cancellation token, so the request is not cancellable.
        /// </summary>
        public async Task ExecuteAsync(CancellationToken? cancellationToken)
        {
            id = NextId();
            FiddlerApplication.Log.LogString($"Session {id}: executing {RequestMethod} {fullUrl}");
            SessionCreated?.Invoke(this, this);

            try
            {
                state = SessionStates.SendingRequest;
                using (HttpRequestMessage request = CreateRequestMessage())
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    state = SessionStates.ReadingResponse;
                    oResponse.headers = CreateResponseHeaders(response);
                    SessionFieldChanged?.Invoke(this, this);

                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    // The client has already removed the chunk framing; it is put back so the
                    // body matches the Transfer-Encoding header that is kept.
                    oResponse.Body = oResponse.headers.ValueContains("Transfer-Encoding", "chunked") ? AddChunking(body) : body;
                }

                FiddlerApplication.Log.LogString($"Session {id}: {responseCode} {oResponse.headers.StatusText}, {oResponse.Body.Length} body bytes");
                state = SessionStates.Done;
            }
            catch (Exception exception)
            {
                FiddlerApplication.Log.LogString($"Session {id}: request failed: {exception.Message}");
                SetErrorResponse(exception.Message);
                SessionFieldChanged?.Invoke(this, this);
                state = SessionStates.Aborted;
            }
        }

        /// <summary>
        /// Removes chunked transfer-encoding and gzip, deflate or br content-encoding from the
        /// response body, dropping those headers and setting Content-Length. On a decoding error
        /// the response is left unchanged, the error logged and false returned; every caller asks
        /// for this with silent, so it is not thrown.
        /// </summary>
        public bool utilDecodeResponse(bool silent)
        {
            HTTPResponseHeaders headers = oResponse.headers;
            if (headers == null)
            {
                return true;
            }

            bool isChunked = headers.ValueContains("Transfer-Encoding", "chunked");
            string contentEncoding = headers["Content-Encoding"];
            if (!isChunked && string.IsNullOrWhiteSpace(contentEncoding))
            {
                return true;
            }

            byte[] body = oResponse.Body;
            try
            {
                if (isChunked)
                {
                    body = RemoveChunking(body);
                }

                string[] encodings = contentEncoding.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                for (int i = encodings.Length - 1; i >= 0; i--)
                {
                    body = Decompress(body, encodings[i]);
                }
            }
            catch (Exception exception) when (exception is InvalidDataException || exception is NotSupportedException)
            {
                FiddlerApplication.Log.LogString($"Session {id}: the response could not be decoded: {exception.Message}");
                return false;
            }

            if (isChunked)
            {
                headers.Remove("Transfer-Encoding");
            }

            headers.Remove("Content-Encoding");
            headers["Content-Length"] = body.Length.ToString(CultureInfo.InvariantCulture);
            oResponse.Body = body;
            SessionFieldChanged?.Invoke(this, this);
            return true;
        }

        internal static int NextId()
        {
            return Interlocked.Increment(ref lastId);
        }

        private HttpRequestMessage CreateRequestMessage()
        {
            HTTPRequestHeaders headers = oRequest.headers;
            var message = new HttpRequestMessage(new HttpMethod(headers.Method), new Uri(fullUrl, UriKind.Absolute))
            {
                Version = ParseVersion(headers.HttpVersion),
                VersionPolicy = HttpVersionPolicy.RequestVersionOrLower
            };

            if (oRequest.Body.Length > 0)
            {
                message.Content = new ByteArrayContent(oRequest.Body);
            }

            foreach (KeyValuePair<string, string> header in headers.Items)
            {
                // The length is computed from the body that is sent.
                if (string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(header.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content ??= new ByteArrayContent(oRequest.Body);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return message;
        }

        private static HTTPResponseHeaders CreateResponseHeaders(HttpResponseMessage response)
        {
            var headers = new HTTPResponseHeaders
            {
                HttpVersion = $"HTTP/{response.Version.Major}.{response.Version.Minor}",
                StatusCode = (int)response.StatusCode,
                StatusText = response.ReasonPhrase ?? string.Empty
            };

            foreach (KeyValuePair<string, HeaderStringValues> header in response.Headers.NonValidated)
            {
                foreach (string value in header.Value)
                {
                    headers.Add(header.Key, value);
                }
            }

            foreach (KeyValuePair<string, HeaderStringValues> header in response.Content.Headers.NonValidated)
            {
                foreach (string value in header.Value)
                {
                    headers.Add(header.Key, value);
                }
            }

            return headers;
        }

        private void SetErrorResponse(string reason)
        {
            byte[] body = Encoding.UTF8.GetBytes($"The request could not be sent: {reason}");
            var headers = new HTTPResponseHeaders
            {
                StatusCode = 502,
                StatusText = "Bad Gateway"
            };
            headers.Add("Content-Type", "text/plain; charset=utf-8");
            headers.Add("Content-Length", body.Length.ToString(CultureInfo.InvariantCulture));
            oResponse.headers = headers;
            oResponse.Body = body;
        }

        private static Version ParseVersion(string httpVersion)
        {
            string number = httpVersion.Substring(httpVersion.IndexOf('/') + 1);
            if (!number.Contains('.'))
            {
                number += ".0";
            }

            return Version.TryParse(number, out Version version) ? version : HttpVersion.Version11;
        }

        private static byte[] AddChunking(byte[] body)
        {
            using (var output = new MemoryStream())
            {
                if (body.Length > 0)
                {
                    byte[] size = Encoding.ASCII.GetBytes(body.Length.ToString("x", CultureInfo.InvariantCulture) + "\r\n");
                    output.Write(size, 0, size.Length);
                    output.Write(body, 0, body.Length);
                    output.Write(Encoding.ASCII.GetBytes("\r\n"));
                }

                output.Write(Encoding.ASCII.GetBytes("0\r\n\r\n"));
                return output.ToArray();
            }
        }

        /// <summary>
        /// Joins the chunks' data; chunk extensions and trailers are ignored.
        /// </summary>
        private static byte[] RemoveChunking(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                int position = 0;
                while (true)
                {
                    int lineEnd = Array.IndexOf(data, (byte)'\n', position);
                    if (lineEnd < 0)
                    {
                        throw new InvalidDataException("A chunk size line is missing.");
                    }

                    string sizeText = Encoding.ASCII.GetString(data, position, lineEnd - position).TrimAfter(';').Trim();
                    if (!int.TryParse(sizeText, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int size) || size < 0)
                    {
                        throw new InvalidDataException($"'{sizeText}' is not a chunk size.");
                    }

                    position = lineEnd + 1;
                    if (size == 0)
                    {
                        return output.ToArray();
                    }

                    if (size > data.Length - position)
                    {
                        throw new InvalidDataException("A chunk is cut short.");
                    }

                    output.Write(data, position, size);
                    position += size;
                    if (position < data.Length && data[position] == '\r')
                    {
                        position++;
                    }

                    if (position < data.Length && data[position] == '\n')
                    {
                        position++;
                    }
                }
            }
        }

        private static byte[] Decompress(byte[] body, string encoding)
        {
            switch (encoding.ToLowerInvariant())
            {
                case "identity":
                    return body;
                case "gzip":
                case "x-gzip":
                    return Decompress(body, input => new GZipStream(input, CompressionMode.Decompress));
                case "deflate":
                    // Usually zlib-wrapped; some servers send a bare deflate stream.
                    try
                    {
                        return Decompress(body, input => new ZLibStream(input, CompressionMode.Decompress));
                    }
                    catch (InvalidDataException)
                    {
                        return Decompress(body, input => new DeflateStream(input, CompressionMode.Decompress));
                    }
                case "br":
                    return Decompress(body, input => new BrotliStream(input, CompressionMode.Decompress));
                default:
                    throw new NotSupportedException($"The content encoding '{encoding}' is not supported.");
            }
        }

        private static byte[] Decompress(byte[] body, Func<Stream, Stream> createDecoder)
        {
            using (var input = new MemoryStream(body))
            using (Stream decoder = createDecoder(input))
            {
                return Utilities.ReadEntireStream(decoder);
            }
        }
    }
}
