/*
 * Drives the running program the way the browser client does: each test opens a hub connection
 * over long polling, or a web socket, through the shared host. Where the data comes from disk, it
 * writes the user files first, then reads the streams and checks their items. Most hub streams
 * stay open after their last item, so ReadAndCancel takes a known number of items, cancels, and
 * insists nothing more arrives. The tests share the fixture's folders, the engine's certificate
 * provider and the network service singleton, so files get random names and settings that are
 * switched on are switched back off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Fiddler.WebUi.Services.NetworkInformation;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    /// <summary>
    /// The hub's streams, the UI state web socket and the client's answer to a question, through
    /// the running program, as the browser client uses them.
    /// </summary>
    [Collection("host")]
    public class HubTests
    {
        /// <summary>
        /// Bounds every connect, read and wait in these tests at 10 seconds, so a stream that never
        /// sends fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Shared by every class in the "host" collection; xUnit runs those classes one after
        /// another, which is what lets tests change settings and user folders that the others also
        /// see.
        /// </summary>
        private readonly HostFixture host;

        public HubTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task CollectionStreamsSendTheStoredCollectionAndEndWhenCancelled()
        {
            // The collection file below nests inner inside outer and places one request at each
            // level: top at the root, inOuter in outer, inInner in inner.
            Guid collection = Guid.NewGuid(), outer = Guid.NewGuid(), inner = Guid.NewGuid();
            Guid top = Guid.NewGuid(), inOuter = Guid.NewGuid(), inInner = Guid.NewGuid();
            var folder = Path.Combine(HostFixture.UserFolder, "ComposerCollections");
            // Written before connecting, so the collection is already on disk when the streams
            // load it.
            File.WriteAllText(Path.Combine(folder, $"{collection}.json"), new JObject
            {
                ["id"] = collection,
                ["name"] = "mine",
                ["folders"] = new JArray(Item(outer, null), Item(inner, outer)),
                ["requests"] = new JArray(Request(top, null), Request(inOuter, outer), Request(inInner, inner)),
            }.ToString());
            await using var connection = await Connect();

            // The stored-collection stream sends the whole collection as a single update.
            var stored = Assert.Single(await ReadAndCancel(connection, "GetPatternsCollectionData", 1));
            Assert.Equal(collection, Id(Data(stored)));
            Assert.Equal(1, stored.GetProperty("operation").GetInt32());

            // In the tree only top sits at the root; the other two requests appear under their
            // folders.
            var tree = Data(Assert.Single(await ReadAndCancel(connection, "GetPatternsTreeData", 1)));
            Assert.Equal(new[] { top }, Ids(tree.GetProperty("requests")));
            AssertOuterFolderTree(Assert.Single(tree.GetProperty("folders").EnumerateArray()), outer, inner, inOuter, inInner);

            // The flat folder stream follows the file's order, outer then inner, and tags each
            // folder with its parent and the collection id.
            var folders = await ReadAndCancel(connection, "CollectionFoldersStream", 2);
            Assert.Equal(new[] { outer, inner }, folders.Select(f => Id(Data(f))));
            Assert.Equal(outer, Data(folders[1]).GetProperty("parentId").GetGuid());
            Assert.All(folders, f => Assert.Equal(collection, Data(f).GetProperty("collectionId").GetGuid()));

            // Requests come flat in file order, all three of them, with inInner's parent being
            // inner.
            var requests = await ReadAndCancel(connection, "CollectionRequestsStream", 3);
            Assert.Equal(new[] { top, inOuter, inInner }, requests.Select(r => Id(Data(r))));
            Assert.Equal(inner, Data(requests[2]).GetProperty("parentId").GetGuid());

            var folderTree = Assert.Single(await ReadAndCancel(connection, "CollectionFolderTreeStream", 1));
            AssertOuterFolderTree(Data(folderTree), outer, inner, inOuter, inInner);

            // Each content update carries the header that Request wrote, so headers and ids line
            // up with the three requests in order.
            var contents = await ReadAndCancel(connection, "ComposerCollectionRequestsUpdates", 3);
            Assert.Equal(new[] { Header(top), Header(inOuter), Header(inInner) }, contents.Select(c => Data(c).GetProperty("header").GetString()));
            Assert.Equal(new[] { top, inOuter, inInner }, contents.Select(c => Id(Data(c))));

            // Each request went to the metadata stream once, however many streams loaded it.
            var metadata = await ReadAndCancel(connection, "RequestMetadataUpdates", 3);
            Assert.Equal(new[] { top, inOuter, inInner }, metadata.Select(m => Id(Data(m))));

            // The cancelled metadata stream reads no more: a request loaded later reaches the next one.
            var later = Guid.NewGuid();
            // A second collection file under a fresh name, holding one new request, so the first
            // collection is left as it was.
            File.WriteAllText(Path.Combine(folder, $"{Guid.NewGuid()}.json"),
                new JObject { ["id"] = Guid.NewGuid(), ["name"] = "later", ["requests"] = new JArray(Request(later, null)) }.ToString());
            // Reading four requests, the three earlier ones plus later, is what loads the new
            // file.
            await ReadAndCancel(connection, "CollectionRequestsStream", 4);
            // ReadAndCancel also fails if a second item comes, so the three earlier requests are
            // not sent again here.
            Assert.Equal(later, Id(Data(Assert.Single(await ReadAndCancel(connection, "RequestMetadataUpdates", 1)))));
        }

        [Fact]
        public async Task SnippetsStreamListsTheSnippetFiles()
        {
            // The folder is shared with other tests, so the file names carry random GUIDs and the
            // check below uses Contains rather than an exact list.
            var folder = Directory.CreateDirectory(Path.Combine(HostFixture.UserFolder, "Snippets")).FullName;
            var files = new[] { $"first-{Guid.NewGuid()}.js", $"second-{Guid.NewGuid()}.py" };
            foreach (var file in files)
            {
                File.WriteAllText(Path.Combine(folder, file), "snippet");
            }
            await using var connection = await Connect();

            // The whole list comes as one update, a JSON array of snippets.
            var snippets = Assert.Single(await ReadAndCancel(connection, "GetSnippetsData", 1)).EnumerateArray().ToList();
            foreach (var file in files)
            {
                // A snippet's id is its file name with the extension; its name drops the
                // extension.
                Assert.Contains(snippets, s => s.GetProperty("id").GetString() == file
                    && s.GetProperty("name").GetString() == Path.GetFileNameWithoutExtension(file));
            }
        }

        [Fact]
        public async Task AttachmentsStreamDropsTheAttachmentsWhoseFileIsGone()
        {
            var folder = Directory.CreateDirectory(Path.Combine(HostFixture.UserFolder, "Attachments")).FullName;
            // Only present gets a file on disk; missing names a path that is never written.
            var present = new JObject { ["id"] = Guid.NewGuid(), ["name"] = "present", ["path"] = $"present-{Guid.NewGuid()}.txt" };
            var missing = new JObject { ["id"] = Guid.NewGuid(), ["name"] = "missing", ["path"] = $"missing-{Guid.NewGuid()}.txt" };
            File.WriteAllText(Path.Combine(folder, (string)present["path"]), "attached");
            var list = Path.Combine(folder, "attachments.json");
            File.WriteAllText(list, new JArray(present, missing).ToString());
            await using var connection = await Connect();

            var update = Assert.Single(await ReadAndCancel(connection, "GetAttachmentsData", 1));
            // The update keeps only the attachment whose file exists.
            Assert.Equal((Guid)present["id"], Id(Assert.Single(Data(update).EnumerateArray())));
            // The list file on disk is also rewritten so that it holds only present.
            Assert.Equal((Guid)present["id"], (Guid)Assert.Single(JArray.Parse(File.ReadAllText(list)))["id"]);
        }

        [Fact]
        public async Task PatternsFolderStreamSendsItsFixedFolderAndCompletes()
        {
            await using var connection = await Connect();
            using var timeout = new CancellationTokenSource(Timeout);

            var updates = new List<JsonElement>();
            // Unlike the other streams, this one ends on its own after its item, so a plain await
            // foreach is enough; the token only bounds the wait.
            await foreach (var update in connection.StreamAsync<JsonElement>("GetPatternsFolderData", timeout.Token))
            {
                updates.Add(update);
            }

            var folder = Data(Assert.Single(updates));
            Assert.Equal("json1", folder.GetProperty("name").GetString());
            Assert.Equal(new[] { "1", "3" }, folder.GetProperty("rules").EnumerateArray().Select(r => r.GetProperty("id").GetString()));
        }

        [Fact]
        public async Task UiStateSocketsEachStartWithTheNetworkInformationAndStopListeningWhenGone()
        {
            // The event's private backing field on the singleton holds the current subscribers;
            // Listening counts them, giving 0 when there are none.
            var handlers = typeof(NetworkInformationService).GetField(nameof(NetworkInformationService.NetworkAvailabilityUpdate), BindingFlags.NonPublic | BindingFlags.Instance);
            int Listening() => ((Delegate)handlers.GetValue(NetworkInformationService.Instance))?.GetInvocationList().Length ?? 0;
            // Counted first, because other connections may already be listening.
            int before = Listening();
            using var timeout = new CancellationTokenSource(Timeout);
            // Two windows at once: each gets its own first message.
            using var windowsGone = new CancellationTokenSource();
            for (int window = 0; window < 2; window++)
            {
                // Both sockets are opened with windowsGone's token; cancelling it later is how the
                // test ends both windows.
                using var socket = await host.Server.CreateWebSocketClient().ConnectAsync(new Uri("ws://localhost/ws/uiState"), windowsGone.Token);

                using var text = new MemoryStream();
                var buffer = new byte[4096];
                WebSocketReceiveResult received;
                // A message may arrive in several frames of up to 4096 bytes each; they are
                // appended until EndOfMessage.
                do
                {
                    received = await socket.ReceiveAsync(buffer, timeout.Token);
                    text.Write(buffer, 0, received.Count);
                } while (!received.EndOfMessage);

                Assert.Equal(WebSocketMessageType.Text, received.MessageType);
                var message = JObject.Parse(Encoding.UTF8.GetString(text.ToArray()));
                Assert.Equal(4, (int)message["Type"]); // InitialNetworkInformation
                var available = NetworkInterface.GetIsNetworkAvailable();
                Assert.Equal(available, (bool)message["payload"]["isNetworkAvailable"]);
                // The host name is sent only while the network is available; otherwise it is null.
                Assert.Equal(available ? Dns.GetHostName() : null, (string)message["payload"]["hostName"]);
            }
            // Each socket added one subscriber, so two windows give before + 2.
            Assert.Equal(before + 2, Listening());

            // Closed windows stop listening for network changes, though no change came.
            windowsGone.Cancel();
            // Unsubscribing happens in the background, so the count is polled every 50 ms; if it
            // never returns to before, Task.Delay throws when the timeout fires and the test
            // fails.
            while (Listening() != before)
            {
                await Task.Delay(50, timeout.Token);
            }
        }

        [Fact]
        public async Task UnreadableRootCertificateIsReplacedOnceTheClientAgrees()
        {
            // The engine's provider is shared: forget a certificate another test may have made.
            host.Services.GetRequiredService<ICertificateProvider5>().ClearCertificateCache(true);
            // Decryption is off while the unreadable file is written, so turning it on below is
            // what makes the program read it.
            var client = host.CreateClient();
            await SetDecryption(client, false);
            var certificate = Path.Combine(HostFixture.Home, ".fiddler", "Certificates", "RootCertificate.p12");
            Directory.CreateDirectory(Path.GetDirectoryName(certificate));
            File.WriteAllText(certificate, "not a certificate");

            // Unbounded, so TryWrite in the handler always succeeds and the handler never waits on
            // the reader.
            var questions = Channel.CreateUnbounded<JsonElement>();
            await using var connection = await Connect();
            // Registered before the setting changes, so no question can arrive before something is
            // there to answer it.
            connection.On<JsonElement>("showNotification", question =>
            {
                questions.Writer.TryWrite(question);
                // The question's values come as one array, its id last; the answer is JSON.
                var id = question[question.GetArrayLength() - 1].GetGuid();
                // Sent without waiting: the handler returns at once and the reply goes out on its
                // own.
                _ = connection.SendAsync("OnResponse", id, "true");
            });

            // Turning decryption on finds the unreadable file and asks the client, through the
            // handler above, before replacing it.
            await SetDecryption(client, true);

            using var timeout = new CancellationTokenSource(Timeout);
            // Questions arrive in order: first the permission request, then the success notice
            // once the certificate has been rewritten.
            var permission = await questions.Reader.ReadAsync(timeout.Token);
            Assert.Equal(6, permission[0].GetInt32()); // HttpsRootCertPermission
            Assert.Contains("could not be read", permission[1].GetString());
            var success = await questions.Reader.ReadAsync(timeout.Token);
            Assert.Equal(7, success[0].GetInt32()); // HttpsRootCertSuccess

            // Loading with a null password shows the new file is stored without one and holds the
            // private key.
            using (var written = X509CertificateLoader.LoadPkcs12FromFile(certificate, null))
            {
                Assert.True(written.HasPrivateKey);
            }
            Assert.True((bool)JObject.Parse(await client.GetStringAsync("api/Settings"))["https"]["decryptHttpsTraffic"]);

            // Turned off again, since the setting is shared with the other tests.
            await SetDecryption(client, false);
        }

        private async Task<HubConnection> Connect()
        {
            // Long polling sends every hub call as plain HTTP, which the factory routes to the
            // test server's in-memory handler.
            var connection = new HubConnectionBuilder()
                .WithUrl(new Uri(host.Server.BaseAddress, "fiddlerhub"), options =>
                {
                    options.HttpMessageHandlerFactory = _ => host.Server.CreateHandler();
                    options.Transports = HttpTransportType.LongPolling;
                })
                .Build();
            using var timeout = new CancellationTokenSource(Timeout);
            await connection.StartAsync(timeout.Token);
            return connection;
        }

        /// <summary>
        /// Reads the first items of a stream that stays open, cancels it, and checks that it ends
        /// without more items.
        /// </summary>
        private static async Task<JsonElement[]> ReadAndCancel(HubConnection connection, string stream, int count)
        {
            // One token both bounds the reads and ends the stream.
            using var cancel = new CancellationTokenSource(Timeout);
            var items = new List<JsonElement>();
            await using var enumerator = connection.StreamAsync<JsonElement>(stream, cancel.Token).GetAsyncEnumerator();
            // Stops after count items or when the stream ends early; if nothing comes, the timeout
            // cancels and MoveNextAsync throws, failing the test.
            while (items.Count < count && await enumerator.MoveNextAsync())
            {
                items.Add(enumerator.Current);
            }

            // Cancelling asks the server to end the stream; anything already in flight is still
            // collected, so the count check below catches extra items.
            cancel.Cancel();
            // Cancellation may surface as an OperationCanceledException rather than a normal end;
            // both count as the stream having ended.
            try
            {
                while (await enumerator.MoveNextAsync())
                {
                    items.Add(enumerator.Current);
                }
            }
            catch (OperationCanceledException)
            {
            }

            // Exactly count: fewer means the stream ended early, and more means it kept sending
            // after the first items.
            Assert.Equal(count, items.Count);
            return items.ToArray();
        }

        /// <summary>
        /// Checks outer's subtree: outer holds inOuter and one folder, inner, which holds inInner
        /// and no folders.
        /// </summary>
        private static void AssertOuterFolderTree(JsonElement folder, Guid outer, Guid inner, Guid inOuter, Guid inInner)
        {
            Assert.Equal(outer, Id(folder));
            Assert.Equal(new[] { inOuter }, Ids(folder.GetProperty("requests")));
            var nested = Assert.Single(folder.GetProperty("folders").EnumerateArray());
            Assert.Equal(inner, Id(nested));
            Assert.Equal(new[] { inInner }, Ids(nested.GetProperty("requests")));
            Assert.Empty(nested.GetProperty("folders").EnumerateArray());
        }

        private static async Task SetDecryption(HttpClient client, bool decrypt)
        {
            var settings = JObject.Parse(await client.GetStringAsync("api/Settings"));
            settings["https"]["decryptHttpsTraffic"] = decrypt;
            var response = await client.PostAsync("api/Settings", new StringContent(settings.ToString(), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A null parentId puts the item at the collection root.
        /// </summary>
        private static JObject Item(Guid id, Guid? parentId) => new JObject { ["id"] = id, ["name"] = $"item {id}", ["parentId"] = parentId };

        private static JObject Request(Guid id, Guid? parentId)
        {
            var request = Item(id, parentId);
            // A request differs from a folder only by a data object carrying its header.
            request["data"] = new JObject { ["header"] = Header(id) };
            return request;
        }

        /// <summary>
        /// Built from the id, so each request's header is unique and can be matched back; the lines
        /// end in CRLF as in HTTP.
        /// </summary>
        private static string Header(Guid id) => $"GET http://example.test/{id} HTTP/1.1\r\nHost: example.test";

        private static JsonElement Data(JsonElement update) => update.GetProperty("data");

        private static Guid Id(JsonElement item) => item.GetProperty("id").GetGuid();

        private static IEnumerable<Guid> Ids(JsonElement items) => items.EnumerateArray().Select(Id);
    }
}
