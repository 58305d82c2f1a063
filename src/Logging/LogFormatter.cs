/*
 * Turns a level, message and exception into one newline-terminated text entry stamped with local
 * time and a fixed origin label, reusing a per-thread StringBuilder between calls.
 */
using System;
using System.Text;
using Fiddler.WebUi.Logging.Interfaces;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Logging;

internal class LogFormatter : ILogFormatter<string, string>
{
    private readonly string logMessageOrigin;
    // reuse string builders
    [ThreadStatic] private static StringBuilder cachedLogBuilder;
    
    public LogFormatter(string logMessageOrigin)
    {
        this.logMessageOrigin = logMessageOrigin;
    }
    
    public string FormatLogMessage(LogLevel logLevel, string message, Exception exception)
    {
        var logBuilder = cachedLogBuilder;
        // The cached builder is taken and the field cleared, so a nested call on the same thread
        // gets its own builder instead of sharing this one.
        cachedLogBuilder = null;
        
        logBuilder ??= new StringBuilder();

        // Local time, not UTC.
        var timestamp = DateTime.Now;
        string timestampString = timestamp.ToString("yyyy-MM-dd HH:mm:ss:fff");
        string logOrigin = string.IsNullOrEmpty(logMessageOrigin) ? string.Empty : logMessageOrigin;
        // Produces lines like [yyyy-MM-dd HH:mm:ss:fff] [Warning] [origin] text, and a null
        // message adds nothing after the labels.
        logBuilder.AppendLine($"[{timestampString}] [{logLevel.ToString()}] [{logOrigin}] " + (message ?? string.Empty));

        if (exception != null)
        {
            logBuilder.AppendLine(exception.ToString());
        }

        var logFormatterOutput = logBuilder.ToString();
        logBuilder.Clear();

        cachedLogBuilder = logBuilder;
        return logFormatterOutput;
    }
}
