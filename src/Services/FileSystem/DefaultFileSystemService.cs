/*
 * Creates the application's working folders at locations supplied by the paths service, logging
 * failures instead of throwing them. The constructor fixes which folders are covered.
 * InitializeDirectories then walks that list, resolves each folder's path and creates only the
 * folders that are missing.
 */
using System;
using System.Collections.Generic;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.FileSystem
{
    internal class DefaultFileSystemService : IFileSystemService
    {
        private readonly IPathsService pathsService;
        private readonly ILogger<DefaultFileSystemService> logger;

        private readonly IEnumerable<Directory> directoriesToBeInitialized;

        public DefaultFileSystemService(IPathsService pathsService, ILogger<DefaultFileSystemService> logger)
        {
            this.pathsService = pathsService;
            this.logger = logger;

            // Fixed at construction, so InitializeDirectories always visits these folders in this
            // list order.
            this.directoriesToBeInitialized = new List<Directory>()
            {
                Directory.DotFiddler,
                Directory.UserSpecific,
                Directory.Settings,
                Directory.Certificates,
                Directory.Filters,
                Directory.AutoResponder,
                Directory.Snapshots,
                Directory.BackendCache,
                Directory.ComposerCollections
            };
        }

        public void InitializeDirectories()
        {
            foreach (var directory in directoriesToBeInitialized)
            {
                var path = this.pathsService.GetPathTo(directory);
                // Folders that already exist are skipped.
                if (!System.IO.Directory.Exists(path))
                {
                    // A failed creation is logged and the loop continues with the next folder, so
                    // one bad path does not stop the rest.
                    try
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    catch (System.IO.IOException ex)
                    {
                        logger.LogError(ex, ex.Message);
                    }
                    catch (SystemException ex)
                    {
                        logger.LogError(ex, ex.Message);
                    }
                }
            }
        }
    }
}
