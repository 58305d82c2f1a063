/*
 * Supplies the session storage formats the web UI offers: a fixed import list, a fixed export
 * list, and a default format whose name and extension come from the general information service.
 * All three are built once in the constructor, and every getter returns those same instances. A
 * file path is matched to a format by its extension, with the default format checked before the
 * import list.
 */
using System;
using System.Linq;
using System.IO;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Sessions.SessionUtilities
{
    internal class SessionStorageFormatsProvider : ISessionStorageFormatsProvider
    {
        private readonly IGeneralInformationService generalInformationService;
        private readonly SessionStorageFormat[] importFormats;
        private readonly SessionStorageFormat[] exportFormats;
        private readonly SessionStorageFormat defaultSessionStorageFormat;

        public SessionStorageFormatsProvider(IGeneralInformationService generalInformationService)
        {
            this.generalInformationService = generalInformationService;

            // These calls come after the service field is set, because building the default format
            // reads its name and extension from that service.
            importFormats = InitializeSessionImportFormats();
            exportFormats = InitializeSessionExportFormats();
            defaultSessionStorageFormat = InitializeDefaultSessionStorageFormat();
        }

        public SessionStorageFormat[] GetSessionStorageFormats()
        {
            // Import formats come first in the combined array, so a name lookup with
            // FirstOrDefault, as the transport options composer does, would find an import entry
            // before an export entry with the same name.
            return importFormats.Concat(exportFormats).ToArray();
        }

        public SessionStorageFormat GetDefaultSessionStorageFormat()
        {
            return defaultSessionStorageFormat;
        }

        public SessionStorageFormat[] GetSessionExportFormats()
        {
            return exportFormats;
        }

        public SessionStorageFormat[] GetSessionImportFormats()
        {
            return importFormats;
        }

        /// <summary>
        /// Returns null for a null or empty path, or when no extension matches. FileInfo.Extension
        /// includes the dot, so a dot is prefixed to each stored extension before an exact,
        /// case-sensitive comparison; for example "trace.pcap" gives ".pcap", which matches the
        /// Packet Capture entry.
        /// </summary>
        public SessionStorageFormat GetImportFormatFromFile(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return null;
            }
            FileInfo fileInfo = new FileInfo(path);

            // The default format is tried first, so it wins over any import format that shares its
            // extension.
            return importFormats
                .Prepend(defaultSessionStorageFormat)
                .FirstOrDefault(f => !String.IsNullOrEmpty(f.FormatFileExtensions
                    .FirstOrDefault(ext => $".{ext}" == fileInfo.Extension)));
        }


        private SessionStorageFormat InitializeDefaultSessionStorageFormat()
        {
            string formatName = generalInformationService[GeneralInformationEntry.DefaultSessionsStorageFormat];
            string defaultExtension = generalInformationService[GeneralInformationEntry.DefaultSessionsStorageFormatExtension];
            return new SessionStorageFormat(formatName, new string[] { defaultExtension }, false);
        }

        private SessionStorageFormat[] InitializeSessionImportFormats()
        {
            return new SessionStorageFormat[]
            {
                new SessionStorageFormat("HTTPArchive", new string[] { "har" }, false),
                new SessionStorageFormat("TestStudio LoadTest", new string[] { "tstest" }, false),
                new SessionStorageFormat("Packet Capture", new string[] { "cap", "pcap", "pcapng" }, false),
                new SessionStorageFormat("IE's F12 NetXML", new string[] { "xml" }, false)
            };
        }

        /// <summary>
        /// Raw Files is the only export entry built with no extension list and a true final
        /// argument; the composer handles it as a folder target.
        /// </summary>
        private SessionStorageFormat[] InitializeSessionExportFormats()
        {
            return new SessionStorageFormat[]
            {
                new SessionStorageFormat("WCAT Script", new string[] { "wcat" }, false),
                new SessionStorageFormat("MeddlerScript", new string[] { "ms" }, false),
                new SessionStorageFormat("cURL Script", new string[] { "bat" }, false),
                new SessionStorageFormat("Raw Files", null, true),
                new SessionStorageFormat("HTTPArchive v1.1", new string[] { "har" }, false),
                new SessionStorageFormat("HTTPArchive v1.2", new string[] { "har" }, false),
            };
        }
    }
}
