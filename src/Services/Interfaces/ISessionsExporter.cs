/*
 * Writes the sessions listed by id from one source to a path in a given format; SaveSessions also
 * takes a password.
 */
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISessionsExporter
    {
        void ExportSessions(System.Guid sessionsSourceId, string sessionsStorageFormat, string exportPath, int[] sessions);
        void SaveSessions(System.Guid sessionsSourceId, string sessionsStorageFormat, string exportPath, int[] sessions, string password);
    }
}
