/*
 * Reads a session archive as a plain zip from a file that stays open for the reader's lifetime.
 * Entries are looked up by full name. Close must be called to release both the zip and the file
 * stream. Comments and encryption are not supported: Comment is always null and ignores writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fiddler.WebUi.Services.Interfaces;
using Telerik.Zip;

namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
{
    internal class DefaultSAZReader : ISAZReader
    {
        private readonly FileStream stream;
        private readonly ZipArchive archive;
        private readonly string archivePath;

        public DefaultSAZReader(string archivePath)
        {
            this.archivePath = archivePath;
            // Opened for reading only; throws if the archive does not exist.
            stream = File.OpenRead(archivePath);
            try
            {
                archive = new ZipArchive(stream);
            }
            catch
            {
                // A file that is no archive is released at once.
                stream.Dispose();
                throw;
            }
        }

        #region ISAZReader Members


        public string Comment { get => null; set { } }

        public string Filename => Path.GetFileName(archivePath);

        public string EncryptionStrength => null;
        public string EncryptionMethod => null;

        public void Close()
        {
            archive.Dispose();
            stream.Dispose();
        }

        public byte[] GetFileBytes(string sFilename)
        {
            Stream fileStream = GetFileStream(sFilename);
            if (fileStream == null)
            {
                return null;
            }

            // The whole entry is read into memory before its stream closes. A missing entry gives
            // null rather than an empty array.
            byte[] bytes = Utilities.ReadEntireStream(fileStream);
            fileStream.Close();

            return bytes;
        }

        public Stream GetFileStream(string sFilename)
        {
            // This returns null when no entry has that name, e.g. raw/1_c.txt in an archive
            // without it. Otherwise it returns a new stream that the caller must close.
            return archive.GetEntry(sFilename)?.Open();
        }

        public string[] GetRequestFileList()
        {
            var foundRequestFileNames = new List<string>();
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                // Request files are entries under raw/ whose names end in _c.txt, compared
                // ignoring case. For example, raw/12_c.txt and RAW/12_C.TXT match, but
                // raw/12_s.txt does not.
                if (entry.FullName.EndsWith("_c.txt", StringComparison.OrdinalIgnoreCase) && entry.FullName.StartsWith("raw/", StringComparison.OrdinalIgnoreCase))
                {
                    foundRequestFileNames.Add(entry.FullName);
                }
            }

            return foundRequestFileNames.ToArray();
        }
        #endregion //ISAZReader Members


    } // end class DefaultSAZReader

} // end namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
