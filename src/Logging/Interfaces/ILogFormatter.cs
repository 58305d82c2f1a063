/*
 * Formats a log level, a T message and an exception into a K value.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Logging.Interfaces
{
    internal interface ILogFormatter<T, K>
    {
        K FormatLogMessage(LogLevel logLevel, T message, Exception exception);
    }
}
