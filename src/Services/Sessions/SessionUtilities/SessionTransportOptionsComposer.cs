/*
 * Turns a storage format name and a target path into the option dictionary for a session transfer.
 * Format details come from the provider's combined import and export list, which is read once at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Sessions.SessionUtilities
{
    internal class SessionTransportOptionsComposer : ISessionTransportOptionsComposer
    {
        private readonly SessionStorageFormat[] sessionStorageFormats;

        public SessionTransportOptionsComposer(ISessionStorageFormatsProvider sessionStorageFormatsProvider)
        {
            sessionStorageFormats = sessionStorageFormatsProvider.GetSessionStorageFormats();
        }

        public Dictionary<string, object> ComposeOptions(string sessionStorageFormat, string path)
        {
            // The name must match exactly, including case; an unknown name yields null rather than
            // an empty dictionary.
            SessionStorageFormat selectedFormat = sessionStorageFormats.FirstOrDefault(x => x.FormatName == sessionStorageFormat);

            if (selectedFormat == null)
            {
                return null;
            }

            var options = new Dictionary<string, object>();

            if (selectedFormat.IsFileCollection)
            {
                // Folder targets always end with a separator; with '/' as the separator, "exports"
                // becomes "exports/".
                if (!path.EndsWith(Path.DirectorySeparatorChar))
                {
                    path += Path.DirectorySeparatorChar;
                }

                // Raw Files gets its folder under a different key plus two fixed flags, while
                // other file-collection formats get only Foldername.
                if (sessionStorageFormat == "Raw Files")
                {
                    SetupRawFileExportOptions(options, path);
                }
                else
                {
                    options.Add("Foldername", path);
                }
            }
            else
            {
                // Single-file formats receive the path unchanged.
                options.Add("Filename", path);
            }

            return options;
        }

        private void SetupRawFileExportOptions(Dictionary<string, object> options, string path)
        {
            options.Add("Folder", path);
            options.Add("OpenFolder", false);
            options.Add("SkipNon200Key", false);
        }
    }
}
