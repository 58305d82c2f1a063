/*
 * Builds file system paths for the application's data from a fixed tree rooted at the user's home
 * directory. File paths resolve through a parent directory, and most directories resolve through
 * the user-specific directory, which is a per-user folder inside a dot-named folder in home.
 * Certificates sit beside the per-user folders rather than inside them, and the exported
 * certificate goes to the desktop. SetUserSpecificDirName must be called before anything under the
 * user-specific directory is requested, or resolution throws. Any enum value without a case throws
 * NotImplementedException.
 */
using System;
using System.IO;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Paths
{
    internal class DefaultPathsService : IPathsService
    {
        private readonly IGeneralInformationService generalInformationService;
        private string userHomeDirectory;
        private string userSpecificDirName;

        public DefaultPathsService(IGeneralInformationService generalInformationService)
        {
            this.generalInformationService = generalInformationService;
        }

        /// <summary>
        /// Passing null clears the name, so user-specific paths throw again until a name is set.
        /// </summary>
        public void SetUserSpecificDirName(string uniqueId)
        {
            this.userSpecificDirName = uniqueId;
        }

        public string GetPathTo(FileAbout file)
        {
            switch (file)
            {
                case FileAbout.Versions:
                    // Example: home H, dot folder D and user-specific name U give H/D/U/versions,
                    // joined with the platform's separator.
                    return Join(GetPathTo(Directory.UserSpecific), "versions");
                case FileAbout.AppSettings:
                    return Join(GetPathTo(Directory.Settings), "appsettings.json");
                case FileAbout.GridFilters:
                    return Join(GetPathTo(Directory.Filters), "ui-filters.json");
                case FileAbout.AdvancedFilters:
                    return Join(GetPathTo(Directory.Filters), "advanced-filters.json");
                case FileAbout.DataProcessing:
                    return Join(GetPathTo(Directory.Filters), "sessions-processing.json");
                case FileAbout.RootCertificate:
                    return Join(GetPathTo(Directory.Certificates), "RootCertificate.p12");
                case FileAbout.ExportedRootCertificate:
                    return Join(GetPathTo(Directory.Desktop), "FiddlerRootCertificate.crt");
                case FileAbout.AutoResponderDefaultRules:
                    return Join(GetPathTo(Directory.AutoResponder), "AutoResponder.xml");
                default:
                    throw new NotImplementedException();
            }
        }

        public string GetPathTo(Directory directory)
        {
            switch (directory)
            {
                case Directory.DotFiddler:
                    return Join(UserHomeDirectory, ".fiddler");
                case Directory.Settings:
                    return Join(GetPathTo(Directory.UserSpecific), "Settings");
                case Directory.Certificates:
                    // Certificates hang directly off the dot folder, not the user-specific folder,
                    // so they do not depend on SetUserSpecificDirName.
                    return Join(GetPathTo(Directory.DotFiddler), "Certificates");
                case Directory.Filters:
                    return Join(GetPathTo(Directory.UserSpecific), "Filters");
                case Directory.Desktop:
                    // The desktop comes from the OS special folder, not from the home directory.
                    return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case Directory.AutoResponder:
                    return Join(GetPathTo(Directory.UserSpecific), "AutoResponder");
                case Directory.Snapshots:
                    return Join(GetPathTo(Directory.UserSpecific), "Snapshots");
                case Directory.BackendCache:
                    return Join(GetPathTo(Directory.UserSpecific), "BackendCache");
                case Directory.ComposerCollections:
                    return Join(GetPathTo(Directory.UserSpecific), "ComposerCollections");
                case Directory.UserSpecific:
                    // Only null is rejected; an empty name is not caught by this check.
                    if (userSpecificDirName == null)
                    {
                        throw new Exception($"User specific directory is not set. Move the caller to initialize method and call it once the user is logged in");
                    }

                    return Join(GetPathTo(Directory.DotFiddler),
                        userSpecificDirName);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns a fixed documentation address for the only supported resource.
        /// </summary>
        public string GetPathTo(ExternalResource resource)
        {
            switch (resource)
            {
                case ExternalResource.Documentation:
                    return "https://docs.vendor.example/fiddler-everywhere/introduction";
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Read lazily from USERPROFILE on Windows and HOME elsewhere, then cached. While the
        /// variable yields null or whitespace, the lookup is repeated on every access.
        /// </summary>
        private string UserHomeDirectory
        {
            get
            {
                if (string.IsNullOrWhiteSpace(userHomeDirectory))
                {
                    if (generalInformationService.OperatingSystemPlatform ==
                        GeneralInformation.OperatingSystemPlatform.Windows)
                    {
                        userHomeDirectory = Environment.GetEnvironmentVariable("USERPROFILE");
                    }
                    else
                    {
                        userHomeDirectory = Environment.GetEnvironmentVariable("HOME");
                    }
                }

                return userHomeDirectory;
            }
        }

        private string Join(string path1, string path2)
        {
            return Path.Join(path1, path2);
        }
    }
}
