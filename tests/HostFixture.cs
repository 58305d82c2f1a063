using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    /// <summary>
    /// The program as Program.CreateWebHostBuilder builds it, on a test server, with its home and
    /// log folders in a temporary folder.
    /// </summary>
    public class HostFixture : WebApplicationFactory<Startup>
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "webui-tests-" + Guid.NewGuid().ToString("N"));

        public static string LogDirectory => Path.Combine(Home, "logs");

        /// <summary>
        /// Every test of this assembly sees the temporary folder as the user's home.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryHome()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        protected override IWebHostBuilder CreateWebHostBuilder()
        {
            CommandLineArguments.TryParse(new[] { $"--logDirectory={LogDirectory}" }, out var arguments, out _);
            return Program.CreateWebHostBuilder(Array.Empty<string>(), arguments).UseContentRoot(AppContext.BaseDirectory);
        }
    }

    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
