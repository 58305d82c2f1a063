/*
 * Parses the program's command-line arguments into port, log folder and log size limit, and
 * produces either a filled instance or an error message. TryParse walks the arguments once and
 * matches each one by its prefix. It stops at the first bad value, and it ignores any argument
 * with an unknown prefix. The properties carry MessagePack keys. Values that are not given keep
 * their defaults, which are 0 for Port and LogMaxSize and null for LogDirectory. Other code reads
 * these defaults as "not provided".
 */
using MessagePack;

namespace Fiddler.WebUi
{
    /// <summary>
    /// Command line arguments.
    /// </summary>
    [MessagePackObject]
    public class CommandLineArguments
    {
        /// <summary>
        /// The range in this message is enforced in TryParse: ushort parsing caps the value at
        /// 65535, and an explicit check rejects anything up to 1024.
        /// </summary>
        private const string PortError = "Invalid port number. It should be between 1025 and 65535.";
        private const string PortArgumentPrefix = "--port=";

        private const string LogFolderError = "Invalid log directory.";
        private const string LogFolderNamePrefix = "--logDirectory=";

        private const string LogMaxSizeError = "Invalid max size for log.";
        private const string LogMaxSizePrefix = "--logMaxSize=";

        /// <summary>
        /// Initializes Command Line Arguments class.
        /// </summary>
        private CommandLineArguments() { }

        /// <summary>
        /// Gets port number provided by command-line argument.
        /// </summary>
        [Key("port")]
        public ushort Port { get; private set; } = 0;

        /// <summary>
        /// Gets folder for logs, providing in command-line argument.
        /// </summary>
        [Key("logDirectory")]
        public string LogDirectory { get; private set; } = null;

        /// <summary>
        /// Gets max available size for one log file.
        /// </summary>
        [Key("logMaxSize")]
        public long LogMaxSize { get; private set; } = 0;

        /// <summary>
        /// Gets flag that shows was the port number provided by arguments or not.
        /// </summary>
        [Key("hasPort")]
        public bool HasPort { get => Port != 0; }

        /// <summary>
        /// Parses <see cref="CommandLineArguments"/>.
        /// </summary>
        /// <returns>Returns true when the arguments were parsed; otherwise false and an error message.</returns>
        public static bool TryParse(string[] args, out CommandLineArguments result, out string error)
        {
            // Both outputs are cleared first, so every false return leaves result null.
            result = null;
            error = null;
            var parsedArguments = new CommandLineArguments();

            // If a prefix appears twice, the later value overwrites the earlier one.
            foreach (var arg in args)
            {
                if (arg.StartsWith(PortArgumentPrefix))
                {
                    // A bare "--port=" is rejected here, before parsing is attempted.
                    if (arg.Length == PortArgumentPrefix.Length)
                    {
                        error = PortError;
                        return false;
                    }

                    string portArg = arg.Substring(PortArgumentPrefix.Length);
                    // For example, "--port=8080" gives 8080. "--port=80" and "--port=0" fail the
                    // 1024 check, and "--port=70000" fails ushort parsing. Because of this, Port
                    // is never 0 once set, and HasPort can rely on 0.
                    if (!ushort.TryParse(portArg, out var port) || port <= 1024)
                    {
                        error = PortError;
                        return false;
                    }
                    parsedArguments.Port = port;
                }
                else if (arg.StartsWith(LogFolderNamePrefix))
                {
                    if (arg.Length == LogFolderNamePrefix.Length)
                    {
                        error = LogFolderError;
                        return false;
                    }

                    // The remainder is taken as written, with no check that the folder exists.
                    parsedArguments.LogDirectory = arg.Substring(LogFolderNamePrefix.Length);
                }
                else if (arg.StartsWith(LogMaxSizePrefix))
                {
                    // The length check runs first. TryParse then rejects text that is not a number
                    // or that overflows long.
                    if (arg.Length == LogMaxSizePrefix.Length || !long.TryParse(arg.Substring(LogMaxSizePrefix.Length), out var logMaxSize))
                    {
                        error = LogMaxSizeError;
                        return false;
                    }

                    // Zero and negative sizes are rejected, so a stored LogMaxSize is always
                    // positive and 0 still means "not given".
                    if (logMaxSize <= 0)
                    {
                        error = LogMaxSizeError;
                        return false;
                    }

                    parsedArguments.LogMaxSize = logMaxSize;
                }
            }

            result = parsedArguments;
            return true;
        }
    }
}
