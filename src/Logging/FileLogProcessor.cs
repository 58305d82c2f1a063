/*
 * Appends each formatted log entry to one file, opening and closing it per message, and first
 * moves the file aside once it exceeds a size limit. Rotation and write errors are swallowed, so
 * logging never throws into callers.
 */
using System;
using System.IO;

namespace Fiddler.WebUi.Logging;

internal class FileLogProcessor : LogProcessor<string>
{
    private readonly string logOutputPath;
    private readonly long maxLogSize;

    internal static EventHandler<string> logRotation;
    public FileLogProcessor(string logOutputPath, long maxLogSize)
    {
        this.logOutputPath = logOutputPath;
        this.maxLogSize = maxLogSize;
        this.EnsureLogOutputDirectoryExists();
    }

    public override void WriteMessage(string message)
    {
        try
        {
            var currentLogFile = new FileInfo(this.logOutputPath);
            // A limit of zero or less disables rotation. With a limit of 1000, a 1001-byte file is
            // rotated and this entry starts a new file. A missing file makes Length throw, and the
            // catch turns that into a plain write.
            if (this.maxLogSize > 0 && currentLogFile.Length > this.maxLogSize)
            {
                this.RotateLogs(currentLogFile);
            }
        }
        catch (Exception)
        {
            // swallow the rotation exception, so that the logs get written even if rotation fails
        }
        
        try
        {
            using var fileStream = new FileStream(logOutputPath, FileMode.Append, FileAccess.Write, FileShare.Read);
            using var sw = new StreamWriter(fileStream);
            sw.Write(message);
            sw.Flush();
        }
        catch (IOException)
        {
        }
    }

    private void RotateLogs(FileInfo logFile)
    {
        // Overwrite keeps only one old copy, and app.log becomes app.log.old.log. MoveTo repoints
        // logFile at that new location, so the event reports the rotated path.
        logFile.MoveTo(Path.Combine(logFile.DirectoryName, $"{logFile.Name}.old{logFile.Extension}"), true);
        logRotation?.Invoke(this, logFile.FullName);
    }

    /// <summary>
    /// Tries to create the logfile directory, if necessary; if unable to do so, swallows the exception
    /// </summary>
    private void EnsureLogOutputDirectoryExists()
    {
        try
        {
            if (!Directory.Exists(Path.GetDirectoryName(this.logOutputPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.logOutputPath));
            }
        }
        catch (IOException)
        {
        }
        catch (SystemException)
        {
        }
    }
}
