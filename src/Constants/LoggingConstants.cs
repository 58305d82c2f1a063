/*
 * Holds string constants for logging: origin labels for log entries, a logger category name, a
 * date-time format for log folder names, and the names of log-related properties and the log file.
 */
namespace Fiddler.WebUi.Constants
{
    internal static class LoggingConstants
    {
        public const string AngularOriginLabel = "Angular";
        public const string FiddlerOriginLabel = "Fiddler";
        public const string NetCoreOriginLabel = "NETCore";
        public const string FiddlerCoreLoggerCategory = "FiddlerCoreLogger";
        public const string LogFolderNameFormat = "yyyy-MM-dd_HH-mm-ss";
        public const string LogFilePathPropertyName = "logFilePath";
        public const string LogMaxSizePropertyName = "logMaxSize";
        public const string LogFileName = "netcore.log";
    }
}
