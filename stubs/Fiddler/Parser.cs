// Stand-in for the outside capture engine, written from the project's callers.

using System;
using System.Text;

namespace Fiddler
{
    /// <summary>
    /// Turns raw HTTP message text into headers and body. Lines may end in CRLF or LF; the
    /// headers end at the first empty line and everything after it is the body.
    /// </summary>
    public static class Parser
    {
        /// <summary>
        /// Parses a request line ("METHOD target [version]"), header lines ("Name: value") and an
        /// optional body. Throws FormatException when the text is not a request.
        /// </summary>
        public static ClientRequest ParseRequest(string requestText)
        {
            if (string.IsNullOrWhiteSpace(requestText))
            {
                throw new FormatException("The request text is empty.");
            }

            return ReadRequest(Encoding.UTF8.GetBytes(requestText));
        }

        internal static ClientRequest ReadRequest(byte[] data)
        {
            string[] lines = SplitMessage(data, out byte[] body);
            string[] requestLine = lines[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (requestLine.Length < 2 || requestLine.Length > 3)
            {
                throw new FormatException($"'{lines[0]}' is not a request line.");
            }

            var headers = new HTTPRequestHeaders
            {
                Method = requestLine[0],
                RequestPath = requestLine[1],
                HttpVersion = requestLine.Length == 3 ? requestLine[2] : "HTTP/1.1"
            };
            AddHeaderLines(headers, lines);

            return new ClientRequest { headers = headers, Body = body };
        }

        /// <summary>
        /// Returns null for empty data: the session has no response.
        /// </summary>
        internal static ServerResponse ReadResponse(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            string[] lines = SplitMessage(data, out byte[] body);
            string[] statusLine = lines[0].Split(' ', 3);
            if (statusLine.Length < 2 || !int.TryParse(statusLine[1], out int statusCode))
            {
                throw new FormatException($"'{lines[0]}' is not a status line.");
            }

            var headers = new HTTPResponseHeaders
            {
                HttpVersion = statusLine[0],
                StatusCode = statusCode,
                StatusText = statusLine.Length == 3 ? statusLine[2] : string.Empty
            };
            AddHeaderLines(headers, lines);

            return new ServerResponse { headers = headers, Body = body };
        }

        /// <summary>
        /// Splits at the first empty line into the header lines (leading empty lines dropped) and
        /// the body bytes.
        /// </summary>
        private static string[] SplitMessage(byte[] data, out byte[] body)
        {
            int headEnd = data.Length;
            int bodyStart = data.Length;
            for (int i = Array.IndexOf(data, (byte)'\n'); i >= 0; i = Array.IndexOf(data, (byte)'\n', i + 1))
            {
                if (i + 1 < data.Length && data[i + 1] == '\n')
                {
                    headEnd = i;
                    bodyStart = i + 2;
                    break;
                }

                if (i + 2 < data.Length && data[i + 1] == '\r' && data[i + 2] == '\n')
                {
                    headEnd = i;
                    bodyStart = i + 3;
                    break;
                }
            }

            body = data[bodyStart..];
            string head = Encoding.UTF8.GetString(data, 0, headEnd).TrimStart('\r', '\n');
            string[] lines = head.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].TrimEnd('\r');
            }

            return lines;
        }

        private static void AddHeaderLines(HTTPHeaders headers, string[] lines)
        {
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon <= 0)
                {
                    throw new FormatException($"'{lines[i]}' is not a header line.");
                }

                headers.Add(lines[i].Substring(0, colon).Trim(), lines[i].Substring(colon + 1).Trim());
            }
        }
    }
}
