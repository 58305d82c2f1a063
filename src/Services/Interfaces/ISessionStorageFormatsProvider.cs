/*
 * Lists the session storage formats for import, export and storage, gives the default format, and
 * chooses the import format for a given file path.
 */
using Fiddler.WebUi.Models.Settings;
using Fiddler.WebUi.Models.Sessions;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISessionStorageFormatsProvider
    {
        SessionStorageFormat GetDefaultSessionStorageFormat();
        SessionStorageFormat[] GetSessionImportFormats();
        SessionStorageFormat[] GetSessionExportFormats();
        SessionStorageFormat[] GetSessionStorageFormats();
        SessionStorageFormat GetImportFormatFromFile(string path);
    }
}
