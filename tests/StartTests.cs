/*
 * Integration tests against a shared running host. They check that startup creates the user
 * folders and the proxy listener, that the session format endpoints answer cross-origin with the
 * provider's formats, and that log lines posted from the browser reach the log file. Each test
 * gets an HTTP client from the same fixture. The first test calls CreateClient and discards the
 * client so that the host is up before its services are read.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    /// <summary>
    /// In xUnit, classes in the "host" collection share one fixture instance and do not run in
    /// parallel with each other, so every test sees the same host, folders and log file.
    /// </summary>
    [Collection("host")]
    public class StartTests
    {
        private readonly HostFixture host;

        public StartTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void StartSignsTheLocalUserInAndCreatesTheUserFolders()
        {
            host.CreateClient();
            // Listening is checked right after the client is created, with no wait, so it must
            // already be true once startup finishes.
            Assert.True(host.Services.GetRequiredService<IProxyManager>().IsProxyListening);
            var userFolder = HostFixture.UserFolder;

            foreach (var folder in new[] { "Settings", "Filters", "AutoResponder", "BackendCache", "ComposerCollections" })
            {
                Assert.True(Directory.Exists(Path.Combine(userFolder, folder)), folder);
            }
            // The Certificates folder sits under the home directory's .fiddler folder, not under
            // the user folder like the five above.
            Assert.True(Directory.Exists(Path.Combine(HostFixture.Home, ".fiddler", "Certificates")));
        }

        [Fact]
        public async Task FormatsEndpointsAnswerWithTheProvidersFormats()
        {
            var client = host.CreateClient();

            // The page may come from another origin, and may read the answer.
            var request = new HttpRequestMessage(HttpMethod.Get, "api/SessionUtilities/DefaultSessionStorageFormat") { Headers = { { "Origin", "http://page.example" } } };
            var response = await client.SendAsync(request);
            // Assert.Single fails if the header is missing or repeated, so exactly one wildcard
            // value must come back for a foreign origin.
            Assert.Equal("*", Assert.Single(response.Headers.GetValues("Access-Control-Allow-Origin")));
            var defaultFormat = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal("SAZ", (string)defaultFormat["formatName"]);
            Assert.Equal(new[] { "saz" }, defaultFormat["formatFileExtensions"].Values<string>());

            var importFormats = JArray.Parse(await client.GetStringAsync("api/SessionUtilities/SessionImportFormats"));
            // These counts (4 import, 6 export) pin the provider's current format lists and must
            // change with them.
            Assert.Equal(4, importFormats.Count);
            Assert.Contains(importFormats, f => (string)f["formatName"] == "HTTPArchive");

            var exportFormats = JArray.Parse(await client.GetStringAsync("api/SessionUtilities/SessionExportFormats"));
            Assert.Equal(6, exportFormats.Count);
            Assert.True((bool)exportFormats.Single(f => (string)f["formatName"] == "Raw Files")["isFileCollection"]);
        }

        [Fact]
        public async Task BrowserLogLinesLandInTheLogFileUnderTheAngularLabel()
        {
            var client = host.CreateClient();

            var response = await client.PostAsync("api/AngularLogging",
                new StringContent("{ \"level\": \"Warning\", \"message\": \"seen by the browser\" }", Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();

            var logFile = Path.Combine(HostFixture.LogDirectory, "netcore.log");
            string log = "";
            // The log write may reach the file after the POST returns, so the file is re-read
            // every 100 ms for up to 50 tries, about 5 seconds, until the message appears.
            for (var i = 0; i < 50 && !log.Contains("seen by the browser"); i++)
            {
                await Task.Delay(100);
                // FileShare.ReadWrite lets the file be opened while the logger still holds it open
                // for writing.
                using var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                log = reader.ReadToEnd();
            }
            // Lines take the form "[level] [label] message", and the other two asserts show that
            // host and framework entries land in the same file.
            Assert.Contains("[Warning] [Angular] seen by the browser", log);
            Assert.Contains("[Information] [Fiddler] ", log);
            Assert.Contains("[NETCore] ", log);
        }
    }
}
