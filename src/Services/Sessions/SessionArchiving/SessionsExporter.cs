/*
 * Collects the engine sessions for the requested ids of one source and writes them out. It chooses
 * between the archive writer and a transcoder by comparing the format name with the default format
 * from the general information service.
 */
using System;
using System.Linq;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
{
    /// <summary>
    /// Writes sessions of one source to a file: the default format as an archive through the
    /// engine, any other format through the engine's transcoders.
    /// </summary>
    internal class SessionsExporter : ISessionsExporter
    {
        private readonly SessionDataService sessionDataService;
        private readonly IGeneralInformationService generalInformationService;
        private readonly ISessionTransportOptionsComposer sessionTransportOptionsComposer;

        public SessionsExporter(SessionDataService sessionDataService,
            IGeneralInformationService generalInformationService,
            ISessionTransportOptionsComposer sessionTransportOptionsComposer)
        {
            this.sessionDataService = sessionDataService;
            this.generalInformationService = generalInformationService;
            this.sessionTransportOptionsComposer = sessionTransportOptionsComposer;
        }

        public void ExportSessions(Guid sessionsSourceId, string sessionsStorageFormat, string exportPath, int[] sessions)
        {
            // A plain export never sets a password.
            SaveSessions(sessionsSourceId, sessionsStorageFormat, exportPath, sessions, null);
        }

        /// <summary>
        /// Null session ids export every session of the source; ids that the source does not hold
        /// are skipped.
        /// </summary>
        public void SaveSessions(Guid sessionsSourceId, string sessionsStorageFormat, string exportPath, int[] sessions, string password)
        {
            // Ids keep the order they were given in, and a repeated id adds the same session
            // again. A missing session, or one without a core session, is dropped by the null
            // check, so the file can hold fewer sessions than there are ids.
            var coreSessions = (sessions == null
                    ? sessionDataService.GetSessionsBy(sessionsSourceId, session => true)
                    : sessions.Select(sessionId => sessionDataService.GetSessionById(sessionsSourceId, sessionId)))
                .Where(session => session?.CoreSession != null)
                .Select(session => session.CoreSession)
                .ToArray();

            // The comparison is exact, so the same format name in a different case takes the
            // transcoder path.
            if (sessionsStorageFormat == generalInformationService[GeneralInformationEntry.DefaultSessionsStorageFormat])
            {
                Utilities.WriteSessionArchive(exportPath, coreSessions, password, true);
                return;
            }

            // Only the archive path uses the password. Transcoded files get only the options
            // composed for the format and the path.
            var options = sessionTransportOptionsComposer.ComposeOptions(sessionsStorageFormat, exportPath);
            FiddlerApplication.oTranscoders.ExportSessions(sessionsStorageFormat, coreSessions, options);
        }
    }
}
