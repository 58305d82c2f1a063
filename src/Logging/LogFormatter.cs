using System;
using System.Text;
using Fiddler.WebUi.Logging.Interfaces;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Logging;

internal class LogFormatter : ILogFormatter<string, string>
{
    private readonly string logMessageOrigin;
    // reuse string builders
    [ThreadStatic] private static StringBuilder logMessageFormatter;
    
    public LogFormatter(string logMessageOrigin)
    {
        this.logMessageOrigin = logMessageOrigin;
    }
    
    public string FormatLogMessage(LogLevel logLevel, string message, Exception exception)
    {
        var logFormatter = logMessageFormatter;
        // Clears the field while the builder is in use, so a nested call on the same thread gets a
        // new builder instead of the one in use.
        logMessageFormatter = null;
        
        logFormatter ??= new StringBuilder();

        // Local time despite the variable name.
        var timestampUtc = DateTime.Now;
        // Example: "2021-03-04 05:06:07:089", with a colon before the milliseconds.
        string timestampString = timestampUtc.ToString("yyyy-MM-dd HH:mm:ss:fff");
        string logOrigin = string.IsNullOrEmpty(logMessageOrigin) ? string.Empty : logMessageOrigin;
        logFormatter.AppendLine($"[{timestampString}] [{logLevel.ToString()}] [{logOrigin}] " + (message ?? string.Empty));

        if (exception != null)
        {
            logFormatter.AppendLine(exception.ToString());
        }

        var logFormatterOutput = logFormatter.ToString();
        logFormatter.Clear();

        logMessageFormatter = logFormatter;
        return logFormatterOutput;
    }
}
