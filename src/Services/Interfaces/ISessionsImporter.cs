/*
 * Reads sessions from a path in a given format. ReadSessions lets its password delegate default to
 * null, while ImportSessions takes the delegate explicitly.
 */
using Fiddler;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISessionsImporter
    {
        Session[] ImportSessions(string sessionsStorageFormat, string importPath, GetPasswordDelegate passwordDelegate);
        Session[] ReadSessions(string sessionsStorageFormat, string importPath, GetPasswordDelegate getPasswordDelegate = null);
    }
}
