/*
 * Builds log file paths. A path comes either from a given directory or from a per-platform
 * application data folder, with a dated folder under the temp directory for other systems, and
 * always ends in the shared log file name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Fiddler.WebUi.Constants;

namespace Fiddler.WebUi.Helpers
{
    internal static class LoggingHelper
    {
        public static string LogsBaseDirectory
        { 
            get
            {
                return Path.Combine(Path.GetTempPath(), "Fiddler Everywhere", "Logs");
            }
        }
        public static string GetLogFilePath(string logDirectory)
        {   
            // The directory is used as given; this only joins paths and creates nothing on disk.
            return Path.Combine(logDirectory, LoggingConstants.LogFileName);
        }  
        public static string GetLogFilePath()
        {
            var path = String.Empty;

            // Windows and Linux share the same folder under roaming application data.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Electron", "Logs");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                // On macOS the logs sit under Library/Application Support in the user's profile.
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Application Support", "Electron", "Logs");
            }
            else
            {
                // Other platforms fall back to a temp folder named from the current local time, so
                // calls made at different times can return different paths.
                path = Path.Combine(LoggingHelper.LogsBaseDirectory, DateTime.Now.ToString(LoggingConstants.LogFolderNameFormat));
            }

            return Path.Combine(path, LoggingConstants.LogFileName);
        }       
    }
}
