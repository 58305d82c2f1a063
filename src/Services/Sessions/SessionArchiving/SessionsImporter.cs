using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Sessions.SessionArchiving
{
    /// <summary>
    /// Reads sessions from a file: the default format through the engine's archive reader, any other
    /// format through the engine's transcoders.
    /// </summary>
    internal class SessionsImporter : ISessionsImporter
    {
        private readonly IGeneralInformationService generalInformationService;
        private readonly ISessionTransportOptionsComposer sessionTransportOptionsComposer;

        public SessionsImporter(IGeneralInformationService generalInformationService,
            ISessionTransportOptionsComposer sessionTransportOptionsComposer)
        {
            this.generalInformationService = generalInformationService;
            this.sessionTransportOptionsComposer = sessionTransportOptionsComposer;
        }

        public Session[] ImportSessions(string sessionsStorageFormat, string importPath, GetPasswordDelegate passwordDelegate)
        {
            return ReadSessions(sessionsStorageFormat, importPath, passwordDelegate);
        }

        /// <summary>
        /// The archive provider does not encrypt, so the password delegate is never asked.
        /// </summary>
        public Session[] ReadSessions(string sessionsStorageFormat, string importPath, GetPasswordDelegate getPasswordDelegate = null)
        {
            if (sessionsStorageFormat == generalInformationService[GeneralInformationEntry.DefaultSessionsStorageFormat])
            {
                return Utilities.ReadSessionArchive(importPath);
            }

            var options = sessionTransportOptionsComposer.ComposeOptions(sessionsStorageFormat, importPath);
            return FiddlerApplication.oTranscoders.ImportSessions(sessionsStorageFormat, options);
        }
    }
}
