/*
 * Entry point that parses the arguments and runs the web host until a shutdown is requested. A
 * parse error is printed and the process exits with -1. CreateWebHostBuilder turns the parsed
 * values into host settings, which Startup later reads for file logging, and binds the host to
 * localhost only when a port was given.
 */
using System;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Fiddler.WebUi.Constants;
using Fiddler.WebUi.Helpers;
using Fiddler.WebUi.Services;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Fiddler.WebUi
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            if (!CommandLineArguments.TryParse(args, out var customArgs, out var parseError))
            {
                Console.WriteLine(parseError);
                // Exiting here means a null customArgs never reaches CreateWebHostBuilder.
                Environment.Exit(-1);
            }

            // Ctrl+C stops the host gracefully, through the same token as a shutdown request.
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                ShutdownService.Instance.RequestShutdown();
            };

            await CreateWebHostBuilder(args, customArgs)
                .Build()
                .RunAsync(ShutdownService.Instance.Token);

            // Reached only after RunAsync returns because the shutdown token fired.
            Environment.Exit(0);
        }

        public static IWebHostBuilder CreateWebHostBuilder(string[] args, CommandLineArguments customArguments)
        {
            // A null or empty LogDirectory selects the overload that takes no folder.
            var fileLoggingPath = string.IsNullOrEmpty(customArguments.LogDirectory) ? LoggingHelper.GetLogFilePath() : LoggingHelper.GetLogFilePath(customArguments.LogDirectory);
            // The parser only stores positive sizes, so this passes the value through, and 0
            // stands for "no limit given". It travels as a string and is read back as a long in
            // Startup.
            long fileMaxSize = customArguments.LogMaxSize > 0 ? customArguments.LogMaxSize : 0;

            IWebHostBuilder hostBuilder = WebHost
                .CreateDefaultBuilder(args)
                .UseSetting(LoggingConstants.LogFilePathPropertyName, fileLoggingPath)
                .UseSetting(LoggingConstants.LogMaxSizePropertyName, fileMaxSize.ToString())
                .UseStartup<Startup>();

            if (customArguments.HasPort)
            {
                // Without a port, the URL configuration of the default builder applies.
                hostBuilder.UseUrls($"http://localhost:{customArguments.Port}");
            }

            return hostBuilder;
        }
    }
}
