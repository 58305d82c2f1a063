/*
 * Tests argument parsing, the log line format, log file rotation, and a full start of the built
 * program followed by a graceful shutdown on Ctrl+C.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Fiddler.WebUi.Logging;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    public class CommandLineAndLoggingTests
    {
        [Fact]
        public void ValidArgumentsAreParsed()
        {
            // The unknown --other argument is ignored rather than failing the parse.
            Assert.True(CommandLineArguments.TryParse(new[] { "--port=5000", "--logDirectory=/tmp/l", "--logMaxSize=4000", "--other" }, out var arguments, out var error));
            Assert.Null(error);
            Assert.Equal(5000, arguments.Port);
            Assert.True(arguments.HasPort);
            Assert.Equal("/tmp/l", arguments.LogDirectory);
            Assert.Equal(4000, arguments.LogMaxSize);
        }

        /// <summary>
        /// Port 80 and an empty value fail with the same message, so a port value is required and
        /// must fall between 1025 and 65535.
        /// </summary>
        [Theory]
        [InlineData("--port=80", "Invalid port number. It should be between 1025 and 65535.")]
        [InlineData("--port=", "Invalid port number. It should be between 1025 and 65535.")]
        [InlineData("--logDirectory=", "Invalid log directory.")]
        [InlineData("--logMaxSize=0", "Invalid max size for log.")]
        [InlineData("--logMaxSize=big", "Invalid max size for log.")]
        public void WrongArgumentsGiveTheirError(string argument, string expectedError)
        {
            Assert.False(CommandLineArguments.TryParse(new[] { argument }, out var arguments, out var error));
            Assert.Null(arguments);
            Assert.Equal(expectedError, error);
        }

        [Fact]
        public void CtrlCStopsTheStartedProgramGracefully()
        {
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // child program to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // A temporary folder serves as both HOME and the log folder, so the run leaves the
            // user's real files alone.
            var home = Directory.CreateTempSubdirectory().FullName;
            var start = new ProcessStartInfo("dotnet", $"Fiddler.WebUi.dll --port={port} --logDirectory={home}")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            };
            start.Environment["HOME"] = home;
            using var program = Process.Start(start);
            string line;
            // If the program exits before printing Server ready, ReadLine returns null and the
            // assert below fails instead of hanging.
            while ((line = program.StandardOutput.ReadLine()) != null && line != "Server ready")
            {
            }
            Assert.Equal("Server ready", line);

            // kill -INT sends the same SIGINT that Ctrl+C does, so this test needs a kill command
            // on the machine.
            Process.Start("kill", $"-INT {program.Id}").WaitForExit();
            // Draining the output keeps the child from blocking on a full pipe while it shuts
            // down.
            program.StandardOutput.ReadToEnd();

            Assert.True(program.WaitForExit(20000));
            Assert.Equal(0, program.ExitCode);
        }

        [Fact]
        public void LogLinesCarryLevelAndOrigin()
        {
            var line = new LogFormatter("Angular").FormatLogMessage(LogLevel.Warning, "hello", null);
            // Expects a timestamp with a colon before three millisecond digits, then the level,
            // the origin, the message and a \n or \r\n line ending.
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}\] \[Warning\] \[Angular\] hello\r?\n$", line);
        }

        [Fact]
        public void LogFileMovesAsideOncePastItsMaxSize()
        {
            var directory = Directory.CreateTempSubdirectory().FullName;
            var path = Path.Combine(directory, "netcore.log");
            // The limit is 10 bytes. The 14-byte first message goes into the empty file and puts
            // it past the limit, so the next write first moves the file aside to
            // netcore.log.old.log.
            var processor = new FileLogProcessor(path, 10);

            processor.WriteMessage("first message\n");
            processor.WriteMessage("second\n");
            processor.Dispose();

            Assert.Equal("first message\n", File.ReadAllText(path + ".old.log"));
            Assert.Equal("second\n", File.ReadAllText(path));
        }
    }
}
