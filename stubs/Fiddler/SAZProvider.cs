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
        ISAZWriter CreateSAZ(string archivePath);

        ISAZReader LoadSAZ(string archivePath);
    }

    public interface ISAZWriter
    {
        void AddFile(string sFilename, SAZWriterDelegate oSWD);

        bool CompleteArchive();
    }

    public interface ISAZReader
    {
        void Close();

        /// <summary>
        /// Null when the archive has no such entry.
        /// </summary>
        byte[] GetFileBytes(string sFilename);

        string[] GetRequestFileList();
    }
}
