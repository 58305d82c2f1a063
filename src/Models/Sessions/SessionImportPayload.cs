/*
 * Import request carrying only the storage format and target path. An empty path makes the host
 * show the import dialog.
 */
namespace Fiddler.WebUi.Models.Sessions
{
    public class SessionImportPayload : SessionTransportPayload
    {
        public SessionImportPayload(SessionStorageFormat sessionStorageFormat, string targetPath) : base(sessionStorageFormat, targetPath)
        {
            this.sessionStorageFormat = sessionStorageFormat;
            this.targetPath = targetPath;
        }
    }
}
