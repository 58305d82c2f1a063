// Stand-in for the outside capture engine, written from the project's callers.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Fiddler
{
    /// <summary>
    /// Helpers for URLs, strings and streams, and the writing and reading of session archives
    /// through FiddlerApplication.oSAZProvider.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// True when both URLs are given and name the same resource: scheme and host compare
        /// without regard to case and a default port equals no port. Text that is not an absolute
        /// URL is compared exactly.
        /// </summary>
        public static bool UrlsEquals(string firstUrl, string secondUrl)
        {
            if (string.IsNullOrEmpty(firstUrl) || string.IsNullOrEmpty(secondUrl))
            {
                return false;
            }

            if (Uri.TryCreate(firstUrl, UriKind.Absolute, out Uri first) &&
                Uri.TryCreate(secondUrl, UriKind.Absolute, out Uri second))
            {
                return Uri.Compare(first, second, UriComponents.AbsoluteUri, UriFormat.UriEscaped, StringComparison.Ordinal) == 0;
            }

            return string.Equals(firstUrl, secondUrl, StringComparison.Ordinal);
        }

        /// <summary>
        /// True for 301, 302, 303, 307 and 308.
        /// </summary>
        public static bool IsRedirectStatus(int statusCode)
        {
            return statusCode == 301 || statusCode == 302 || statusCode == 303 || statusCode == 307 || statusCode == 308;
        }

        /// <summary>
        /// The text before the first occurrence of the character, or the whole text when it does
        /// not occur.
        /// </summary>
        public static string TrimAfter(this string text, char character)
        {
            int index = text.IndexOf(character);
            return index < 0 ? text : text.Substring(0, index);
        }

        /// <summary>
        /// Ordinal, case-insensitive StartsWith.
        /// </summary>
        public static bool OICStartsWith(this string text, string prefix)
        {
            return text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasHeaders(ClientRequest request)
        {
            return request?.headers != null;
        }

        /// <summary>
        /// Reads the stream from its current position to its end.
        /// </summary>
        public static byte[] ReadEntireStream(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Writes the sessions into an archive at path, replacing any file there: for session N
        /// (from 1) raw/N_c.txt holds the request, raw/N_s.txt the response (empty when there is
        /// none) and raw/N_m.xml the flags, and the engine log gets a line naming the archive. The
        /// password and verbose are not read: every caller passes no password and verbose.
        /// </summary>
        public static void WriteSessionArchive(string path, Session[] sessions, string password, bool verbose)
        {
            ISAZWriter writer = FiddlerApplication.oSAZProvider.CreateSAZ(path);
            for (int i = 0; i < sessions.Length; i++)
            {
                Session session = sessions[i];
                string prefix = "raw/" + (i + 1);
                writer.AddFile(prefix + "_c.txt", stream => WriteMessage(stream, session.RequestHeaders, session.RequestBody));
                writer.AddFile(prefix + "_s.txt", stream => WriteMessage(stream, session.ResponseHeaders, session.ResponseBody));
                writer.AddFile(prefix + "_m.xml", stream => WriteFlags(stream, session.oFlags));
            }

            writer.CompleteArchive();
            FiddlerApplication.Log.LogString($"Wrote {sessions.Length} sessions to {path}.");
        }

        /// <summary>
        /// Reads an archive written by WriteSessionArchive back into sessions, in entry number
        /// order. Each session gets a new id, its request, response and flags, and the state Done.
        /// </summary>
        public static Session[] ReadSessionArchive(string path)
        {
            ISAZReader reader = FiddlerApplication.oSAZProvider.LoadSAZ(path);
            try
            {
                var sessions = new List<Session>();
                foreach (string requestFile in reader.GetRequestFileList().OrderBy(GetEntryNumber))
                {
                    string prefix = requestFile.Substring(0, requestFile.Length - "_c.txt".Length);
                    var session = new Session(
                        Parser.ReadRequest(reader.GetFileBytes(requestFile)),
                        Parser.ReadResponse(reader.GetFileBytes(prefix + "_s.txt")));
                    ReadFlags(reader.GetFileBytes(prefix + "_m.xml"), session.oFlags);
                    session.id = Session.NextId();
                    session.state = SessionStates.Done;
                    sessions.Add(session);
                }

                FiddlerApplication.Log.LogString($"Read {sessions.Count} sessions from {path}.");
                return sessions.ToArray();
            }
            finally
            {
                reader.Close();
            }
        }

        private static void WriteMessage(Stream stream, HTTPHeaders headers, byte[] body)
        {
            if (headers == null)
            {
                return;
            }

            byte[] head = Encoding.UTF8.GetBytes(headers.ToString(true, true));
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        private static void WriteFlags(Stream stream, Dictionary<string, string> flags)
        {
            var document = new XDocument(
                new XElement("Session",
                    new XElement("SessionFlags",
                        flags.Select(flag => new XElement("SessionFlag",
                            new XAttribute("N", flag.Key),
                            new XAttribute("V", flag.Value))))));
            document.Save(stream);
        }

        private static void ReadFlags(byte[] xml, Dictionary<string, string> flags)
        {
            if (xml == null || xml.Length == 0)
            {
                return;
            }

            using (var stream = new MemoryStream(xml))
            {
                XDocument document = XDocument.Load(stream);
                foreach (XElement flag in document.Descendants("SessionFlag"))
                {
                    string name = (string)flag.Attribute("N");
                    if (name != null)
                    {
                        flags[name] = (string)flag.Attribute("V") ?? string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The N of "raw/N_c.txt"; entries whose N is not a number sort last.
        /// </summary>
        private static int GetEntryNumber(string requestFile)
        {
            string name = Path.GetFileName(requestFile);
            return int.TryParse(name.Substring(0, name.Length - "_c.txt".Length), out int number) ? number : int.MaxValue;
        }
    }
}
