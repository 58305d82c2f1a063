// Stand-in for the outside capture engine, written from the project's callers.

using System;
using System.Collections.Generic;
using System.Text;

namespace Fiddler
{
    /// <summary>
    /// The headers of one HTTP message, in the order they arrived. Names are matched without
    /// regard to letter case.
    /// </summary>
    public abstract class HTTPHeaders
    {
        private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Gets the first value of the named header, or an empty string when it is missing. Setting
        /// replaces every value of the header with one, in the place of the first.
        /// </summary>
        public string this[string name]
        {
            get
            {
                foreach (KeyValuePair<string, string> item in items)
                {
                    if (string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return item.Value;
                    }
                }

                return string.Empty;
            }
            internal set
            {
                int index = items.FindIndex(item => string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase));
                Remove(name);
                var item = new KeyValuePair<string, string>(name, value);
                if (index < 0)
                {
                    items.Add(item);
                }
                else
                {
                    items.Insert(index, item);
                }
            }
        }

        /// <summary>
        /// True when a header with this name has this value, compared without regard to letter
        /// case: every caller asks for that with ignoreCase, which is not read.
        /// </summary>
        public bool ExistsAndEquals(string name, string value, bool ignoreCase)
        {
            foreach (KeyValuePair<string, string> item in items)
            {
                if (string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(item.Value, value, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The headers as text, one "Name: value" line each ending in CRLF, after the request or
        /// status line and optionally followed by the empty line that ends a header block. Every
        /// caller asks for the first line with prependFirstLine, which is not read.
        /// </summary>
        public string ToString(bool prependFirstLine, bool appendEmptyLine)
        {
            return Format(GetFirstLine(), appendEmptyLine);
        }

        internal abstract string GetFirstLine();

        internal void Add(string name, string value)
        {
            items.Add(new KeyValuePair<string, string>(name, value));
        }

        internal void Remove(string name)
        {
            items.RemoveAll(item => string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        internal bool ValueContains(string name, string token)
        {
            foreach (KeyValuePair<string, string> item in items)
            {
                if (string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase) &&
                    item.Value.Contains(token, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        internal IEnumerable<KeyValuePair<string, string>> Items => items;

        internal string Format(string firstLine, bool appendEmptyLine)
        {
            var text = new StringBuilder();
            text.Append(firstLine).Append("\r\n");
            foreach (KeyValuePair<string, string> item in items)
            {
                text.Append(item.Key).Append(": ").Append(item.Value).Append("\r\n");
            }

            if (appendEmptyLine)
            {
                text.Append("\r\n");
            }

            return text.ToString();
        }
    }

    /// <summary>
    /// Request headers with their request line. RequestPath is the target as written in the
    /// request line: an absolute URL or a path.
    /// </summary>
    public class HTTPRequestHeaders : HTTPHeaders
    {
        public string Method { get; internal set; } = "GET";

        public string RequestPath { get; internal set; } = "/";

        public string HttpVersion { get; internal set; } = "HTTP/1.1";

        /// <summary>
        /// Like ToString(bool, bool), with the request line's target written as the full URL.
        /// Every caller asks for the request line and the full URL, so prependFirstLine and
        /// includeProtocolAndHostInPath are not read.
        /// </summary>
        public string ToString(bool prependFirstLine, bool appendEmptyLine, bool includeProtocolAndHostInPath)
        {
            return Format($"{Method} {GetFullUrl()} {HttpVersion}", appendEmptyLine);
        }

        internal override string GetFirstLine()
        {
            return $"{Method} {RequestPath} {HttpVersion}";
        }

        /// <summary>
        /// The absolute URL of the request line, or http:// plus the Host header plus the path.
        /// Without a host the path is returned as it is.
        /// </summary>
        internal string GetFullUrl()
        {
            if (IsAbsoluteUrl(RequestPath))
            {
                return RequestPath;
            }

            string host = this["Host"];
            if (string.IsNullOrEmpty(host) || !RequestPath.StartsWith('/'))
            {
                return RequestPath;
            }

            return "http://" + host + RequestPath;
        }

        private static bool IsAbsoluteUrl(string target)
        {
            return target.OICStartsWith("http://") || target.OICStartsWith("https://");
        }
    }

    /// <summary>
    /// Response headers with their status line.
    /// </summary>
    public class HTTPResponseHeaders : HTTPHeaders
    {
        public string HttpVersion { get; internal set; } = "HTTP/1.1";

        public int StatusCode { get; internal set; }

        public string StatusText { get; internal set; } = string.Empty;

        internal override string GetFirstLine()
        {
            return $"{HttpVersion} {StatusCode} {StatusText}";
        }
    }

    /// <summary>
    /// The request half of a session: its headers and body.
    /// </summary>
    public class ClientRequest
    {
        public HTTPRequestHeaders headers { get; internal set; }

        public byte[] Body { get; internal set; } = Array.Empty<byte>();

        /// <summary>
        /// The first value of the named request header, or an empty string.
        /// </summary>
        public string this[string headerName] => headers?[headerName] ?? string.Empty;
    }

    /// <summary>
    /// The response half of a session: its headers (null until a response exists) and body.
    /// </summary>
    public class ServerResponse
    {
        public HTTPResponseHeaders headers { get; internal set; }

        public byte[] Body { get; internal set; } = Array.Empty<byte>();

        /// <summary>
        /// The first value of the named response header, or an empty string.
        /// </summary>
        public string this[string headerName] => headers?[headerName] ?? string.Empty;
    }
}
