/*
 * Downloads a JAM session from the backend into a temporary .har file, imports it as an
 * HTTPArchive, saves it as a local snapshot, then deletes the file. Two entry points fetch the
 * session metadata, one by workspace id and one by sharing token. Both call one core method, and
 * only the token path passes its token on to the download. The password prompt runs only for
 * sessions marked as password protected.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Backend;
using Fiddler.WebUi.Services.Sessions;
using Fiddler.WebUi.Services.Sessions.SessionData;


namespace Fiddler.WebUi.Services.JAM
{
    public class JAMDataService
    {
        private readonly BackendService backendService;
        private readonly SnapshotsRepository snapshotsRepository;
        private readonly ISessionsImporter sessionsImporter;
        private readonly SessionDataService sessionDataService;
        private readonly IFileStorage fileStorage;

        public JAMDataService(BackendService backendService,
            SnapshotsRepository snapshotsRepository,
            ISessionsImporter sessionsImporter,
            SessionDataService sessionDataService,
            IFileStorage fileStorage)
        {
            this.backendService = backendService;
            this.snapshotsRepository = snapshotsRepository;
            this.sessionsImporter = sessionsImporter;
            this.sessionDataService = sessionDataService;
            this.fileStorage = fileStorage;
        }

        public async Task DownloadJAMSession(Guid sessionId, Guid workspaceId, GetPasswordDelegate getPasswordDelegate)
        {
            JAMSession session = await backendService.GetJAMSession(sessionId, workspaceId);
            await DownloadJAMSessionCore(getPasswordDelegate, session);
        }

        public async Task DownloadJAMSession(Guid sessionId, string sharingToken, GetPasswordDelegate getPasswordDelegate)
        {
            JAMSession session = await backendService.GetJAMSession(sessionId, sharingToken);
            await DownloadJAMSessionCore(getPasswordDelegate, session, sharingToken);
        }

        async Task DownloadJAMSessionCore(GetPasswordDelegate getPasswordDelegate, JAMSession session, string sharingToken = null)
        {
            // Falls back to a default name when the name is null or empty, then replaces every
            // character outside ASCII letters, digits, underscore, space and hyphen with a hyphen,
            // e.g. "Q3/login: fail" becomes "Q3-login- fail".
            var name = !string.IsNullOrEmpty(session.Name) ? session.Name : "Fiddler JAM Logs";
            name = Regex.Replace(name, @"[^A-Za-z0-9_ -]", "-");
            var filePath = snapshotsRepository.GetPathToSnapshotArchive(new Snapshot(name, session.Id, false));
            // Swaps a trailing .saz in any letter case for .har; the unescaped dot matches any
            // character, and a path not ending that way stays unchanged.
            filePath = Regex.Replace(filePath, ".saz$", ".har", RegexOptions.IgnoreCase);

            string password = null;
            if (session.IsPasswordProtected)
            {
                // Called with two nulls; whatever it returns, null included, is passed on to the
                // download.
                password = getPasswordDelegate.Invoke(null, null);
            }
            await backendService.DownloadJAMSession(session, filePath, sharingToken, password);

            // The callback ignores its path and part arguments and hands back the same password
            // every time.
            var sessionsArchive = sessionsImporter.ReadSessions("HTTPArchive", filePath, (string path, string part) => password);
            await sessionDataService.CreateSnapshot(name, sessionsArchive);
            // Runs only after CreateSnapshot completes; if any earlier step throws, the downloaded
            // file stays on disk.
            fileStorage.Delete(filePath);
        }
    }
}
