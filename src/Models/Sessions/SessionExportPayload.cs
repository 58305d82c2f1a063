/*
 * Export request that adds whether to export only selected sessions and which indices to export.
 * Unless the constructor is given them, these stay false and null. The host middleware sends a
 * request to the client when the flag is true but the indices are null.
 */
namespace Fiddler.WebUi.Models.Sessions
{
    public class SessionExportPayload : SessionTransportPayload
    {
        public bool exportSelectedSessionsOnly;
        public int[] selectedIndices;

        public SessionExportPayload(SessionStorageFormat sessionStorageFormat, string targetPath, bool exportSelectedSessionsOnly = false, int[] selectedIndices = null) : base(sessionStorageFormat, targetPath)
        {
            this.exportSelectedSessionsOnly = exportSelectedSessionsOnly;
            this.selectedIndices = selectedIndices;
        }
    }
}
