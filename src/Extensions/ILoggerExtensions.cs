/*
 * Sends a plain message to the ILogger method that matches a given level, so callers can choose
 * the level at run time.
 */
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Extensions
{
    internal static class ILoggerExtensions
    {
        public static void Log(this ILogger logger, LogLevel logLevel, string message)
        {
            // LogLevel.None, and any value not listed here, matches no case, so nothing is logged.
            switch (logLevel)
            {
                case LogLevel.Trace:
                    logger.LogTrace(message);
                    break;
                case LogLevel.Debug:
                    logger.LogDebug(message);
                    break;
                case LogLevel.Information:
                    logger.LogInformation(message);
                    break;
                case LogLevel.Warning:
                    logger.LogWarning(message);
                    break;
                case LogLevel.Error:
                    logger.LogError(message);
                    break;
                case LogLevel.Critical:
                    logger.LogCritical(message);
                    break;
            }
        }
    }
}
