/*
 * Stores snapshots as session archive files in the snapshots folder, with the metadata encoded in
 * the file name. That name is the snapshot name, an underscore, the id, an optional $ for shared,
 * and the .saz extension. Initialize must run before any per-snapshot call, because it sets the
 * folder those paths are built in. GetPathToSnapshotArchive maps metadata to a file, which create,
 * rename, share, update and delete then act on. GetLocalSnapshots parses file names back into
 * metadata, and MoveData moves archives between the folders of two paths services.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Directory = Fiddler.WebUi.Services.Paths.Directory;
using logger = Microsoft.Extensions.Logging.ILogger<Fiddler.WebUi.Services.Sessions.SessionData.SnapshotsRepository>;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    public class SnapshotsRepository
    {
        private const string SnapshotFileExtension = ".saz";
        private const string SnapshotFileSeparator = "_";
        private const string SharedSnapshotMark = "$";
        /// <summary>
        /// Set by Initialize rather than in the constructor. With DefaultPathsService this folder
        /// depends on the user-specific directory, which resolves only after SetUserSpecificDirName
        /// was called.
        /// </summary>
        private string pathToSnapshotsFolder;
        private readonly IPathsService pathsService;
        private readonly IFileStorage fileStorage;
        private readonly ISessionsImporter sessionsImporter;
        private readonly IGeneralInformationService generalInformationService;
        private logger logger;

        public SnapshotsRepository(
            IPathsService pathsService,
            IFileStorage fileStorage,
            ISessionsImporter sessionsImporter,
            IGeneralInformationService generalInformationService,
            logger logger)
        {
            this.pathsService = pathsService;
            this.fileStorage = fileStorage;
            this.sessionsImporter = sessionsImporter;
            this.generalInformationService = generalInformationService;
            this.logger = logger;
        }

        public void Initialize()
        {
            pathToSnapshotsFolder = GetSnapshotsFolderPath(pathsService);
        }

        public void MoveData(IPathsService sourcePathsService, IPathsService destinationPathsService)
        {
            var sourcePath = GetSnapshotsFolderPath(sourcePathsService);
            var destinationPath = GetSnapshotsFolderPath(destinationPathsService);

            // Nothing is moved if the source has no snapshots folder.
            if (!System.IO.Directory.Exists(sourcePath))
            {
                return;
            }

            System.IO.Directory.CreateDirectory(destinationPath);

            var snapshotFiles = GetSnapshotFilesInfo(sourcePath);
            // The loop sits inside one try, so the first failed move is logged and the remaining
            // files stay in the source folder.
            try
            {
                foreach (var snapshotFile in snapshotFiles)
                {
                    fileStorage.Move(snapshotFile.FullName, Path.Join(destinationPath, snapshotFile.Name));
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while trying to migrate merged users snapshots data.");
            }
        }

        private string GetSnapshotsFolderPath(IPathsService pathsService)
        {
            return pathsService.GetPathTo(Directory.Snapshots);
        }

        public Snapshot CreateSnapshot(string name, IEnumerable<Session> sessions)
        {
            var snapshotMetadata = new Snapshot(name);
            // The new snapshot has a fresh id and is unshared, so its file name has no $ mark.
            var pathTo = GetPathToSnapshotArchive(snapshotMetadata);
            Utilities.WriteSessionArchive(pathTo, sessions.ToArray(), null, true);
            return snapshotMetadata;
        }

        public void DeleteSnapshot(Snapshot snapshotMetadata)
        {
            var pathTo = GetPathToSnapshotArchive(snapshotMetadata);
            this.fileStorage.Delete(pathTo);
        }

        public Snapshot RenameSnapshot(Snapshot oldSnapshotMetadata, string newName)
        {
            // The old path must be computed before the name changes. The passed object itself is
            // renamed and returned.
            var oldPathTo = GetPathToSnapshotArchive(oldSnapshotMetadata);

            oldSnapshotMetadata.Name = newName;
            var newPathTo = GetPathToSnapshotArchive(oldSnapshotMetadata);

            this.fileStorage.Move(oldPathTo, newPathTo);

            return oldSnapshotMetadata;
        }

        public Snapshot ShareSnapshot(Snapshot snapshotMetadata)
        {
            // IsShared is toggled to compute the unshared file's path, and the object ends up
            // shared either way.
            snapshotMetadata.IsShared = false;
            var oldPathTo = GetPathToSnapshotArchive(snapshotMetadata);
            snapshotMetadata.IsShared = true;

            // A snapshot with no local unshared file is only marked shared, and nothing is moved.
            if (!fileStorage.Exists(oldPathTo))
            {
                return snapshotMetadata;
            }

            var newPathTo = GetPathToSnapshotArchive(snapshotMetadata);

            this.fileStorage.Move(oldPathTo, newPathTo);
            return snapshotMetadata;
        }

        public void UpdateSnapshotSessions(Snapshot snapshotMetadata, IEnumerable<Session> updatedSessions)
        {
            var pathTo = GetPathToSnapshotArchive(snapshotMetadata);
            Utilities.WriteSessionArchive(pathTo, updatedSessions.ToArray(), null, true);
        }

        public IEnumerable<Snapshot> GetLocalSnapshots()
        {
            var result = new List<Snapshot>();
            var filesInfo = GetSnapshotFilesInfo(pathToSnapshotsFolder);

            foreach (var file in filesInfo)
            {
                var fileName = Path.GetFileNameWithoutExtension(file.Name);
                // The last underscore is used because the name may itself contain underscores,
                // while the id text after it holds none. Example: "a_b_<id>$" gives name "a_b" and
                // id text "<id>$", which marks the snapshot as shared.
                int lastUnderscoreIndex = fileName.LastIndexOf(SnapshotFileSeparator);
                if (lastUnderscoreIndex > -1)
                {
                    var name = fileName.Substring(0, lastUnderscoreIndex);
                    var idText = fileName.Substring(lastUnderscoreIndex + 1);
                    var isShared = false;
                    if (idText.EndsWith(SharedSnapshotMark))
                    {
                        // Every $ is removed, not only the trailing one, before the id is parsed.
                        idText = idText.Replace(SharedSnapshotMark, "");
                        isShared = true;
                    }

                    // Files whose id part is not a GUID are skipped without an error.
                    if (Guid.TryParse(idText, out var id))
                    {
                        result.Add(new Snapshot(name, id, isShared));
                    }
                }
            }

            return result;
        }

        private FileInfo[] GetSnapshotFilesInfo(string snapshotsFolderPath)
        {
            var directory = new DirectoryInfo(snapshotsFolderPath);
            // Only .saz files directly inside the folder count; subfolders are not searched.
            return directory.GetFiles($"*{SnapshotFileExtension}", SearchOption.TopDirectoryOnly);
        }

        public IEnumerable<Session> GetSnapshotSessions(Snapshot snapshotMetadata)
        {
            var pathToArchive = GetPathToSnapshotArchive(snapshotMetadata);

            // The archive is read with the default storage format taken from general information.
            var sessionsFormat = generalInformationService[GeneralInformationEntry.DefaultSessionsStorageFormat];
            return this.sessionsImporter.ReadSessions(sessionsFormat, pathToArchive, null);
        }

        public string GetPathToSnapshotArchive(Snapshot snapshotMetadata)
        {
            var sharedMark = snapshotMetadata.IsShared ? SharedSnapshotMark : "";

            var fileName = $"{snapshotMetadata.Name}_{snapshotMetadata.Id}{sharedMark}{SnapshotFileExtension}";
            // Path.GetFileName strips any directory part. A name containing a directory separator
            // therefore makes the two strings differ and is rejected before a path is built.
            // Example: name "x/y" gives "y_<id>.saz", which does not equal the full name.
            if (Path.GetFileName(fileName) != fileName)
            {
                throw new ArgumentException("Snapshot name must not contain path separators.", nameof(snapshotMetadata));
            }

            return Path.Join(this.pathToSnapshotsFolder, fileName);
        }
    }
}
