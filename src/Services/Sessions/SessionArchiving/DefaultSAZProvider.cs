/*
 * Supplies plain zip readers and writers for session archives at the given path. It reports no
 * encryption support and no local buffering. Each call returns a new reader or writer that holds
 * its own open file.
 */
using Fiddler.WebUi.Services.Interfaces;


namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
{
    internal class DefaultSAZProvider : ISAZProvider
    {
        #region ISAZProvider Members

        public bool SupportsEncryption => false;

        public bool BufferLocally => false;

        public ISAZWriter CreateSAZ(string archivePath)
        {
            return new DefaultSAZWriter(archivePath);
        }

        public ISAZReader LoadSAZ(string archivePath)
        {
            return new DefaultSAZReader(archivePath);
        }
        #endregion //ISAZProvider Members


    } // end class DefaultSAZProvider

} // end namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
