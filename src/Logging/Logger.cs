/*
 * Adapts ILogger to a formatter and a processor: Log filters by level, builds the message text,
 * formats it into an entry and hands it to the processor.
 */
using System;
using Fiddler.WebUi.Logging.Interfaces;
using Microsoft.Extensions.Logging;


namespace Fiddler.WebUi.Logging;

internal class Logger : ILogger
{
    private readonly Func<string, LogLevel, bool> filter;
    private readonly string logCategory;
    private readonly ILogFormatter<string, string> logFormatter;
    private readonly ILogProcessor<string> logProcessor;

    public Logger(ILogProcessor<string> logProcessor, ILogFormatter<string, string> logFormatter)
        : this(null, logProcessor, logFormatter, null)
    {
    }

    public Logger(string logCategory, ILogProcessor<string> logProcessor, ILogFormatter<string, string> logFormatter, Func<string, LogLevel, bool> filter)
    {
        this.logCategory = logCategory;
        this.logProcessor = logProcessor;
        this.logFormatter = logFormatter;
        // With no filter supplied, every category and level passes, which leaves None as the only
        // level IsEnabled rejects.
        this.filter = filter ?? ((category, logLevel) => true);
    }

    public virtual bool IsEnabled(LogLevel logLevel)
    {
        return logLevel != LogLevel.None && this.filter(this.logCategory, logLevel);
    }

    public virtual IDisposable BeginScope<TState>(TState state)
    {
        // Scopes are not supported, and callers receive null rather than a disposable.
        return null;
    }

    public virtual void WriteMessage(LogLevel logLevel, string message, Exception exception)
    {
        var logMessage = this.logFormatter.FormatLogMessage(logLevel, message, exception);
        this.logProcessor.EnqueueMessage(logMessage);
    }

    public virtual void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
        Func<TState, Exception, string> formatter)
    {
        // Filtering runs before the formatter check, so a disabled level never throws even when
        // formatter is null.
        if (!this.IsEnabled(logLevel))
        {
            return;
        }

        if (formatter == null)
        {
            throw new ArgumentNullException(nameof(formatter));
        }

        var message = formatter(state, exception);
        // An empty message is logged only if an exception comes with it, and empty text with no
        // exception writes nothing.
        if (!string.IsNullOrEmpty(message) || exception != null)
        {
            WriteMessage(logLevel, message, exception);
        }
    }
}
