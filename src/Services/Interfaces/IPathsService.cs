/*
 * Resolves paths to files, directories and external resources, and sets the user-specific
 * directory name.
 */
using Fiddler.WebUi.Services.Paths;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IPathsService
    {
        string GetPathTo(FileAbout file);
        string GetPathTo(Directory directory);
        string GetPathTo(ExternalResource externalResource);
        void SetUserSpecificDirName(string uniqueId);
    }
}
