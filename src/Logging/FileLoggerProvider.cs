/*
 * Supplies ILogger instances to the logging framework, and all of them feed one FileLogProcessor,
 * so every entry lands in the same file in queue order. The category name picks one of three
 * loggers, each stamping a different origin label, and each is built on first request and then
 * reused. Disposing the provider disposes the shared processor.
 */
using Fiddler.WebUi.Constants;
using Fiddler.WebUi.Logging.Interfaces;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Logging;

[ProviderAlias("File")]
internal class FileLoggerProvider : ILoggerProvider
{
    private readonly ILogProcessor<string> logProcessor;

    private ILogger netCoreLogger;

    private ILogger angularLogger;
    
    private ILogger fiddlerCoreLogger;

    public FileLoggerProvider(string logOutputPath, long maxLogSize)
    {
        logProcessor = new FileLogProcessor(logOutputPath, maxLogSize);
    }
    
    public ILogger CreateLogger(string categoryName)
    {
        return GetMatchingLogger(categoryName);
    }


    private ILogger NetCoreLogger
    {
        get
        {
            if (netCoreLogger == null)
            {
                // The short constructor leaves category and filter null, so these loggers pass
                // every level except None.
                netCoreLogger = new Logger(logProcessor, new LogFormatter(LoggingConstants.NetCoreOriginLabel));
            }
            return netCoreLogger;
        }
    }

    private ILogger AngularLogger
    {
        get
        {
            if (angularLogger == null)
            {
                angularLogger = new Logger(logProcessor, new LogFormatter(LoggingConstants.AngularOriginLabel));
            }
            return angularLogger;
        }
    }
    
    private ILogger FiddlerCoreLogger
    {
        get
        {
            if (fiddlerCoreLogger == null)
            {
                fiddlerCoreLogger = new Logger(logProcessor, new LogFormatter(LoggingConstants.FiddlerOriginLabel));
            }
            return fiddlerCoreLogger;
        }
    }

    /// <summary>
    /// Only the Angular controller's category and the FiddlerCore category get their own labels.
    /// Any other category falls through to the .NET Core logger.
    /// </summary>
    private ILogger GetMatchingLogger(string categoryName)
    {
        if (categoryName == typeof(Controllers.AngularLoggingController).FullName)
        {
            return AngularLogger;
        }
        if (categoryName == LoggingConstants.FiddlerCoreLoggerCategory)
        {
            return FiddlerCoreLogger;
        }
        return NetCoreLogger;
    }

    public void Dispose()
    {
        logProcessor.Dispose();
    }
}
