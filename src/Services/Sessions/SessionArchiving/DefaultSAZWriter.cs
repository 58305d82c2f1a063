/*
 * Writes a session archive as a plain zip to a file created, or truncated, at the given path. Each
 * AddFile call creates one entry and lets the caller's delegate write its content. CompleteArchive
 * adds the content-types entry and then closes the zip and the file, so it must be the last call.
 */
using System.IO;
using System.Text;
using Fiddler.WebUi.Services.Interfaces;
using Telerik.Zip;

namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
{
    internal class DefaultSAZWriter : ISAZWriter
    {
        private readonly string archivePath;
        private readonly Stream fileStream;
        private readonly ZipArchive archive;

        public DefaultSAZWriter(string archivePath)
        {
            this.archivePath = archivePath;
            // FileMode.Create replaces any existing file at this path.
            this.fileStream = File.Open(archivePath, FileMode.Create);
            this.archive = new ZipArchive(fileStream, ZipArchiveMode.Create, false, null);
        }

        #region ISAZWriter Members

        public string Comment { set { } }

        public string Filename => Path.GetFileName(archivePath);

        public string EncryptionStrength => null;
        public string EncryptionMethod => null;

        public void AddFile(string sFilename, SAZWriterDelegate oSWD)
        {
            // The entry is disposed as soon as the delegate returns, so all writes must happen
            // inside the delegate.
            using (ZipArchiveEntry entry = archive.CreateEntry(sFilename))
            {
                Stream stream = entry.Open();
                oSWD(stream);
            }
        }

        public bool CompleteArchive()
        {
            // The content-types entry is added before disposal, because once the archive is
            // disposed no entries can be added.
            WriteContentTypesXml();

            archive.Dispose();
            fileStream.Dispose();

            return true;
        }

        /// <summary>
        /// Encryption is not supported, so the password is not applied and false is returned.
        /// </summary>
        public bool SetPassword(string sPassword)
        {
            return false;
        }
        #endregion //ISAZWriter Members

        private void WriteContentTypesXml()
        {
            // Maps the htm, xml and txt extensions to their content types as a package
            // content-types part.
            string contentTypesFileContents =
@"<?xml version=""1.0"" encoding=""utf-8"" ?>
<Types xmlns=""http://schemas.openxmlformats.org/package/2006/content-types"">
<Default Extension=""htm"" ContentType=""text/html"" />
<Default Extension=""xml"" ContentType=""application/xml"" />
<Default Extension=""txt"" ContentType=""text/plain"" />
</Types>";

            AddFile("[Content_Types].xml", (stream) =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes(contentTypesFileContents);
                stream.Write(bytes, 0, bytes.Length);
            });
        }
    }
}
