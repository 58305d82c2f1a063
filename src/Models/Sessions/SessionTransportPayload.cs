/*
 * Describes a storage format (name, file extensions, whether it is a collection of files) and an
 * abstract base payload that pairs such a format with a target path; both serialize through
 * MessagePack with camel-case string keys.
 */
using MessagePack;

namespace Fiddler.WebUi.Models.Sessions
{
    [MessagePackObject()]
    public class SessionStorageFormat
    {
        public SessionStorageFormat() { }

        /// <summary>
        /// When omitted, the extensions are null, not an empty array.
        /// </summary>
        public SessionStorageFormat(string formatName, string[] formatFileExtensions = null, bool isFileCollection = false)
        {
            FormatName = formatName;
            FormatFileExtensions = formatFileExtensions;
            IsFileCollection = isFileCollection;
        }

        [Key("formatName")]
        public string FormatName { get; set; }

        [Key("formatFileExtensions")]
        public string[] FormatFileExtensions { get; set; }

        [Key("isFileCollection")]
        public bool IsFileCollection { get; set; }
    }

    [MessagePackObject()]
    public abstract class SessionTransportPayload
    {
        /// <summary>
        /// Public fields with lowercase names rather than properties; the Key attributes still map
        /// them for MessagePack.
        /// </summary>
        [Key("sessionStorageFormat")]
        public SessionStorageFormat sessionStorageFormat;

        [Key("targetPath")]
        public string targetPath;

        public SessionTransportPayload()
        {
        }

        public SessionTransportPayload(SessionStorageFormat sessionStorageFormat, string targetPath)
        {
            this.sessionStorageFormat = sessionStorageFormat;
            this.targetPath = targetPath;
        }
    }
}
