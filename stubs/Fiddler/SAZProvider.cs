// Stand-in for the outside capture engine, written from the project's callers.

using System.IO;

namespace Fiddler
{
    /// <summary>
    /// Writes one archive entry into the stream it is handed.
    /// </summary>
    public delegate void SAZWriterDelegate(Stream stream);

    /// <summary>
    /// Asks for the password of an encrypted archive.
    /// </summary>
    public delegate string GetPasswordDelegate(string archivePath, string reason);

    /// <summary>
    /// Creates writers and readers of session archives (ZIP files with raw/N_c.txt, raw/N_s.txt
    /// and raw/N_m.xml per session).
    /// </summary>
    public interface ISAZProvider
    {
        bool SupportsEncryption { get; }

        /// <summary>
        /// True when archives should be written to a local temporary file first and copied to
        /// their target when complete.
        /// </summary>
        bool BufferLocally { get; }

        ISAZWriter CreateSAZ(string archivePath);

        ISAZReader LoadSAZ(string archivePath);
    }

    public interface ISAZWriter
    {
        string Comment { set; }

        string Filename { get; }

        string EncryptionStrength { get; }

        string EncryptionMethod { get; }

        void AddFile(string sFilename, SAZWriterDelegate oSWD);

        bool CompleteArchive();

        bool SetPassword(string sPassword);
    }

    public interface ISAZReader
    {
        string Comment { get; set; }

        string Filename { get; }

        string EncryptionStrength { get; }

        string EncryptionMethod { get; }

        void Close();

        /// <summary>
        /// Null when the archive has no such entry.
        /// </summary>
        byte[] GetFileBytes(string sFilename);

        Stream GetFileStream(string sFilename);

        string[] GetRequestFileList();
    }
}
