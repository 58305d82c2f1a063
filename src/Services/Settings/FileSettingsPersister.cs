/*
 * Stores the application settings in the AppSettings file, with reading, writing and serialization
 * left to the generic FilePersister base.
 */
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Persistence;

namespace Fiddler.WebUi.Services.Settings
{
    internal class FileSettingsPersister : FilePersister<Models.Settings.Settings>, ISettingsPersister
    {
        public FileSettingsPersister(ISerializer serializer, IFileStorage fileStorage, IPathsService pathsService)
            : base(serializer, fileStorage, FileAbout.AppSettings)
        {
        }
    }
}
