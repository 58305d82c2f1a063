using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Fiddler.WebUi.Services;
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

        public static string UserFolder => Path.Combine(Home, ".fiddler", Utils.Sha256($"{Environment.UserName.ToLowerInvariant()}@localhost"));

        /// <summary>
        /// Id of the snapshot archive that lies in the snapshots folder before the start.
        /// </summary>
        public static readonly Guid SnapshotId = Guid.NewGuid();

        public HostFixture()
        {
            var snapshots = Directory.CreateDirectory(Path.Combine(UserFolder, "Snapshots")).FullName;
            using var archive = ZipFile.Open(Path.Combine(snapshots, $"mine_{SnapshotId}.saz"), ZipArchiveMode.Create);
            AddEntry(archive, "raw/1_c.txt", "GET http://example.test/saved HTTP/1.1\r\nHost: example.test\r\n\r\n");
            AddEntry(archive, "raw/1_s.txt", "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\n\r\nsaved body");
            AddEntry(archive, "raw/1_m.xml", "<Session><SessionFlags><SessionFlag N=\"ui-shared-id\" V=\"7\" /></SessionFlags></Session>");
        }

        private static void AddEntry(ZipArchive archive, string name, string text)
        {
            using var stream = archive.CreateEntry(name).Open();
            stream.Write(Encoding.UTF8.GetBytes(text));
        }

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
