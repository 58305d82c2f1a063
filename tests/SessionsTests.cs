/*
 * Sends requests through the composer endpoint to a local HTTP server started for each test, then
 * reads the resulting sessions back through the sessions API and the related-sessions service.
 * Execute returns the new session's id, which the tests use to build inspector URLs under the live
 * source, and Data unwraps the "data" field of each inspector answer. TestHttpServer gives a fixed
 * body for each path, so the checks know exactly what each session holds.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Fiddler.WebUi.Services.RelatedSessions;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    /// <summary>
    /// Composer execution, the inspectors and saved sessions, through the running program.
    /// </summary>
    [Collection("host")]
    public class SessionsTests
    {
        /// <summary>
        /// Shared host; the classes of the "host" collection run one at a time, so no other test
        /// adds live sessions between two Execute calls.
        /// </summary>
        private readonly HostFixture host;

        public SessionsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task ExecutedRequestsGetNextIdsAndTheirInspectorsAnswer()
        {
            using var server = new TestHttpServer();
            var client = host.CreateClient();

            var first = await Execute(client, $"GET {server.Url}plain HTTP/1.1\r\nHost: {server.Authority}");
            var second = await Execute(client, $"GET {server.Url}gzip HTTP/1.1\r\nHost: {server.Authority}");
            // Ids are handed out in order, so the second request gets the first one's id plus one.
            Assert.Equal(first + 1, second);

            var live = $"api/Sessions/{SessionDataService.LiveSessionsSourceId}";
            Assert.StartsWith($"GET {server.Url}plain HTTP/1.1", await Data(client, $"{live}/{first}/Request/Headers"));
            Assert.StartsWith("HTTP/1.1 200", await Data(client, $"{live}/{first}/Response/Headers"));
            Assert.Equal("plain answer", await Data(client, $"{live}/{first}/Response/Body"));

            // Raw keeps the response as received: the gzip header is present and the text is still
            // compressed.
            var raw = await Data(client, $"{live}/{second}/Response/Raw");
            Assert.Contains("Content-Encoding: gzip", raw);
            Assert.DoesNotContain("gzip answer", raw);
            // The decoded form unzips the body and drops the Content-Encoding header.
            var decoded = await Data(client, $"{live}/{second}/Response/Raw/Decoded");
            Assert.DoesNotContain("Content-Encoding", decoded);
            Assert.EndsWith("gzip answer", decoded);
            // Reading the decoded form leaves the stored session untouched, so raw reads the same
            // as before.
            Assert.Equal(raw, await Data(client, $"{live}/{second}/Response/Raw"));

            // An unknown session id and an unknown source id both answer 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{live}/9999/Response/Body")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/Sessions/{Guid.NewGuid()}/{first}/Request/Headers")).StatusCode);
        }

        [Fact]
        public async Task LongBodiesAreTruncatedOnlyOnTheTruncatedRoutes()
        {
            using var server = new TestHttpServer();
            var client = host.CreateClient();
            var id = await Execute(client, $"GET {server.Url}big HTTP/1.1\r\nHost: {server.Authority}");
            var live = $"api/Sessions/{SessionDataService.LiveSessionsSourceId}/{id}";

            var full = JObject.Parse(await client.GetStringAsync($"{live}/Response/Body"));
            // The full route returns the whole body, 1,048,676 characters, and reports it as not
            // truncated.
            Assert.Equal(TestHttpServer.BigBodyLength, ((string)full["data"]).Length);
            Assert.False((bool)full["isTruncated"]);

            var truncated = JObject.Parse(await client.GetStringAsync($"{live}/Response/Body/Truncated"));
            // The truncated route cuts the body to the configured length and flags it.
            Assert.Equal(Services.Inspectors.Configuration.TruncatedHttpMessageLength, ((string)truncated["data"]).Length);
            Assert.True((bool)truncated["isTruncated"]);
        }

        [Fact]
        public async Task SavedArchiveIsASourceThatKeepsItsSharedIds()
        {
            var client = host.CreateClient();
            var saved = $"api/Sessions/{HostFixture.SnapshotId}/7";

            Assert.Equal("saved body", await Data(client, $"{saved}/Response/Body"));
            Assert.StartsWith("GET http://example.test/saved HTTP/1.1", await Data(client, $"{saved}/Request/Raw"));
            // Only session 7 answers from the saved source; id 1 gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/Sessions/{HostFixture.SnapshotId}/1/Response/Body")).StatusCode);
        }

        [Fact]
        public async Task RelatedSessionsFollowRefererRedirectsAndDuplicates()
        {
            using var server = new TestHttpServer();
            var client = host.CreateClient();
            var redirect = await Execute(client, $"GET {server.Url}redirect HTTP/1.1\r\nHost: {server.Authority}");
            // Referer headers link the requests: target names redirect, and image names plain,
            // which is the path target fetched.
            var target = await Execute(client, $"GET {server.Url}plain HTTP/1.1\r\nHost: {server.Authority}\r\nReferer: {server.Url}redirect");
            var image = await Execute(client, $"GET {server.Url}gzip HTTP/1.1\r\nHost: {server.Authority}\r\nReferer: {server.Url}plain");
            // again repeats the first request exactly, which makes it a duplicate of redirect.
            var again = await Execute(client, $"GET {server.Url}redirect HTTP/1.1\r\nHost: {server.Authority}");
            var related = host.Services.GetRequiredService<RelatedSessionsService>();
            var live = SessionDataService.LiveSessionsSourceId;

            // Parents come from the Referer: redirect for target, and target for image.
            Assert.Equal(redirect, related.GetParentRequest(live, target).Id);
            Assert.Equal(target, related.GetParentRequest(live, image).Id);
            // redirect answered 302 to /plain, so its redirected session is target; image was not
            // redirected and maps to itself.
            Assert.Equal(target, related.GetRedirectedSession(live, redirect).Id);
            Assert.Equal(image, related.GetRedirectedSession(live, image).Id);
            Assert.Equal(new[] { target }, related.GetChildRequests(live, redirect).Select(s => s.Id));
            Assert.Equal(new[] { image }, related.GetChildRequests(live, target).Select(s => s.Id));
            Assert.Equal(new[] { again }, related.GetDuplicateRequests(live, redirect).Select(s => s.Id));
            // Unknown ids give null and an empty list rather than throwing.
            Assert.Null(related.GetParentRequest(live, 9999));
            Assert.Empty(related.GetChildRequests(live, 9999));
        }

        private static async Task<int> Execute(HttpClient client, string header)
        {
            // The composer takes the raw request header text wrapped in JSON.
            var body = new JObject { ["header"] = header }.ToString();
            var response = await client.PostAsync("api/Composer/Execute", new StringContent(body, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            // The answer's "id" is the new session's id in the live source.
            return (int)JObject.Parse(await response.Content.ReadAsStringAsync())["id"];
        }

        private static async Task<string> Data(HttpClient client, string url)
        {
            return (string)JObject.Parse(await client.GetStringAsync(url))["data"];
        }
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1 that answers /plain, /gzip, /redirect (to /plain) and /big.
    /// </summary>
    internal sealed class TestHttpServer : IDisposable
    {
        /// <summary>
        /// 1024 * 1024 + 100 = 1,048,676 characters, long enough that the truncated route has to
        /// cut it.
        /// </summary>
        public const int BigBodyLength = 1024 * 1024 + 100;

        private readonly HttpListener listener = new HttpListener();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public TestHttpServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so
            // HttpListener can take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Authority = $"127.0.0.1:{port}";
            // Url ends in a slash, which HttpListener prefixes require.
            listener.Prefixes.Add(Url);
            listener.Start();
            // Runs on the thread pool, so the constructor returns with the server already taking
            // requests.
            _ = Task.Run(Serve);
        }

        public string Authority { get; }

        public string Url => $"http://{Authority}/";

        private async Task Serve()
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    // Close in Dispose makes this wait throw, which ends the loop.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                byte[] body;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/gzip":
                        var compressed = new MemoryStream();
                        // leaveOpen keeps compressed usable after the gzip stream is disposed;
                        // disposing writes the final block, so ToArray must come after it.
                        using (var gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                        {
                            gzip.Write(Encoding.UTF8.GetBytes("gzip answer"));
                        }
                        body = compressed.ToArray();
                        context.Response.AddHeader("Content-Encoding", "gzip");
                        break;
                    case "/redirect":
                        context.Response.StatusCode = 302;
                        // A relative location, which the client resolves against this server to
                        // reach /plain.
                        context.Response.RedirectLocation = "/plain";
                        body = Array.Empty<byte>();
                        break;
                    case "/big":
                        body = Encoding.UTF8.GetBytes(new string('x', BigBodyLength));
                        break;
                    default:
                        body = Encoding.UTF8.GetBytes("plain answer");
                        break;
                }

                context.Response.ContentType = "text/plain";
                // Set before writing, so the length goes out as a header instead of a chunked
                // body.
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Cancel first so the loop takes no further turn, then Close so a pending
            // GetContextAsync fails and Serve returns.
            stop.Cancel();
            listener.Close();
        }
    }
}
