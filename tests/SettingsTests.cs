/*
 * Checks settings from two sides: through the running program's HTTP API, and by building the
 * settings, certificate, analytics and conversion services by hand on their own folders. The API
 * tests read the current settings JSON, change a field and post it back, so each later post also
 * carries the earlier changes. The hand-built tests use SettingsServicesForNewUser, which gives
 * each call a fresh user folder with its versions file initialised, so they never touch the host's
 * files. Shared outputs such as the engine log and the console are hooked only inside try blocks
 * and restored in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Fiddler.WebUi.Middlewares;
using Fiddler.WebUi.Models;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Services.Analytics;
using Fiddler.WebUi.Services.Certificates;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Notifications;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Serialization;
using Fiddler.WebUi.Services.Settings;
using Fiddler.WebUi.Services.Storage;
using Fiddler.WebUi.Services.Versions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Fiddler.WebUi.Tests
{
    /// <summary>
    /// The settings API, settings versions, the root certificate and analytics.
    /// </summary>
    [Collection("host")]
    public class SettingsTests
    {
        private readonly HostFixture host;

        public SettingsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task SettingsApiSavesValidChangesAndRefusesInvalidOnes()
        {
            var client = host.CreateClient();
            var settings = await GetSettings(client);
            var engineLog = new StringBuilder();
            // Captures the engine's log, to see the preference that the stream toggle writes.
            EventHandler<LogEventArgs> onLog = (_, e) => engineLog.AppendLine(e.LogString);
            FiddlerApplication.Log.OnLogString += onLog;
            try
            {
                // A port above the lower limit and a blank proxy are accepted; the blank proxy is
                // saved as an empty string.
                settings["connections"]["listenPort"] = 9001;
                settings["gateway"]["proxy"] = "  ";
                Assert.Equal(HttpStatusCode.OK, (await PostSettings(client, settings)).StatusCode);

                // Port 80 is below the limit of 1025, and mode 2 with a blank proxy needs a proxy
                // string; both errors come back together, in this order.
                settings["connections"]["listenPort"] = 80;
                settings["gateway"]["mode"] = 2;
                var refused = await PostSettings(client, settings);
                Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
                Assert.Equal(new[] { "Listen port should be greater than or equal to 1025.", "Proxy string is required in manual gateway configuration mode." },
                    JArray.Parse(await refused.Content.ReadAsStringAsync()).ToObject<string[]>());

                // Read before toggling: the log reports the buffering preference set to this old
                // value, so if stream was false it becomes true and the log says "set to False".
                var stream = (bool)settings["toolbar"]["stream"];
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/Settings/ToggleStream", null)).StatusCode);
                Assert.Contains($"Preference fiddler.ui.rules.bufferresponses set to {stream}.", engineLog.ToString());
            }
            finally
            {
                // The log is static, so the handler is removed even when an assertion fails.
                FiddlerApplication.Log.OnLogString -= onLog;
            }

            var saved = await GetSettings(client);
            // The refused post changed nothing, so the port is still 9001 from the accepted one.
            Assert.Equal(9001, (int)saved["connections"]["listenPort"]);
            Assert.Equal("", (string)saved["gateway"]["proxy"]);
            Assert.Equal("true", await client.GetStringAsync("api/Settings/AutoUpdate"));

            // A new settings service reads back what the running one saved.
            var reread = new SettingsService(host.Services.GetRequiredService<ISettingsPersister>(), new DefaultSettingsProvider(),
                new DefaultSettingsSanitizer(), new DefaultSettingsValidator(), host.Services.GetRequiredService<IVersionsService>());
            // A service built over the same persister reads back the file the running one wrote,
            // including the toggled stream value.
            reread.Initialize();
            Assert.Equal(9001, reread.Get().Connections.ListenPort);
            Assert.Equal((bool)saved["toolbar"]["stream"], reread.Get().Toolbar.Stream);
        }

        [Fact]
        public async Task TurningDecryptionOnCreatesTheRootCertificate()
        {
            var client = host.CreateClient();
            var path = Path.Combine(HostFixture.Home, ".fiddler", "Certificates", "RootCertificate.p12");
            var settings = await GetSettings(client);
            // Decryption is turned off and the file deleted first, so turning it on has to make a
            // new certificate.
            settings["https"]["decryptHttpsTraffic"] = false;
            await PostSettings(client, settings);
            File.Delete(path);
            // Without clearing the provider's cache, it could keep a certificate in memory and
            // never write one.
            host.Services.GetRequiredService<ICertificateProvider5>().ClearCertificateCache(true);

            settings["https"]["decryptHttpsTraffic"] = true;
            Assert.Equal(HttpStatusCode.OK, (await PostSettings(client, settings)).StatusCode);

            // Opening with a null password shows the file was written without one.
            using var certificate = X509CertificateLoader.LoadPkcs12FromFile(path, null);
            Assert.True(certificate.HasPrivateKey);
        }

        [Fact]
        public void CertificateWrittenWithTheMachinePasswordIsReadAndRewrittenWithout()
        {
            // The machine password of some folders holds a NUL, which PKCS#12 in .NET does not
            // take: the test uses a folder whose password has none.
            IPathsService paths;
            SimpleCertificatePasswordProvider passwordProvider;
            string password;
            do
            {
                // Each pass uses a fresh temporary folder, which gives another machine password.
                paths = new FolderPaths(System.IO.Directory.CreateTempSubdirectory().FullName);
                passwordProvider = new SimpleCertificatePasswordProvider(paths, NullLogger<SimpleCertificatePasswordProvider>.Instance);
                Assert.True(passwordProvider.TryGetPassword(out password));
            }
            while (password.Contains('\0'));
            var path = paths.GetPathTo(FileAbout.RootCertificate);
            var writer = new CertificateProvider();
            // The writer creates a root certificate and saves it protected with the machine
            // password, the form the manager must still be able to read.
            writer.CreateRootCertificate();
            writer.WriteRootCertificateAndPrivateKeyToPkcs12File(path, password);

            // A separate provider, so the manager has to load the certificate from the file.
            var reader = new CertificateProvider();
            var manager = new DefaultCertificateManager(null, reader, new DefaultFileStorage(paths, NullLogger<DefaultFileStorage>.Instance), paths,
                passwordProvider, NullLogger<DefaultCertificateManager>.Instance, null);
            // Loads the passworded file into reader and writes it back; opening it below with a
            // null password shows it was rewritten without one.
            manager.EnsureRootCertificate();

            Assert.True(reader.HasRootCertificate());
            using var rewritten = X509CertificateLoader.LoadPkcs12FromFile(path, null);
            Assert.True(rewritten.HasPrivateKey);
        }

        [Fact]
        public async Task TrackedEventsArePrintedOnlyWhileAnalyticsIsEnabled()
        {
            var client = host.CreateClient();
            var settings = await GetSettings(client);
            var output = new StringWriter();
            var console = Console.Out;
            // The analytics service prints events to the console, so the console is captured here
            // and restored in finally for later tests.
            Console.SetOut(output);
            try
            {
                settings["general"]["enableAnalytics"] = true;
                await PostSettings(client, settings);
                await Post(client, "api/Analytics/TrackFeature", "{ \"category\": \"Inspectors\", \"action\": \"Open\", \"label\": \"Raw\" }");
                await Post(client, "api/Analytics/TrackFeatureValue", "{ \"category\": \"Grid\", \"action\": \"Rows\", \"value\": 42 }");
                // Flipping decode makes a settings change to report while analytics is on.
                settings["toolbar"]["decode"] = !(bool)settings["toolbar"]["decode"];
                await PostSettings(client, settings);
                // Turned off afterwards, so the Closed event below must not be printed.
                settings["general"]["enableAnalytics"] = false;
                await PostSettings(client, settings);
                await Post(client, "api/Analytics/TrackFeature", "{ \"category\": \"Inspectors\", \"action\": \"Closed\", \"label\": \"Raw\" }");
            }
            finally
            {
                Console.SetOut(console);
            }

            var printed = output.ToString();
            Assert.Contains("Analytics: Inspectors Open Raw", printed);
            Assert.Contains("Analytics: Grid Rows 42", printed);
            // settings still holds the flipped decode value, which the printed event carries.
            Assert.Contains($"Analytics: SettingChanged Decode {settings["toolbar"]["decode"]}", printed);
            Assert.DoesNotContain("Closed", printed);
        }

        [Fact]
        public void AnalyticsPromptWaitsForTheBrowserAndItsApprovalStartsAnalytics()
        {
            var (versions, storage, _) = SettingsServicesForNewUser();
            // The persister works over the new user's own storage, so saving touches only that
            // folder.
            var settingsService = new SettingsService(new FileSettingsPersister(new JsonSerializer(NullLogger<JsonSerializer>.Instance), storage, null),
                new DefaultSettingsProvider(), new DefaultSettingsSanitizer(), new DefaultSettingsValidator(), versions);
            settingsService.Initialize();
            var settings = settingsService.Get();
            // A user who has not joined analytics and has not seen the prompt, saved so the
            // analytics service reads that state.
            settings.General.EnableAnalytics = false;
            settings.Notifications.IsJoinAnalyticsNotificationAlreadyShown = false;
            settingsService.TrySet(settings, out _);
            var notifications = new NotificationsService(new GuidGenerator());
            var analytics = new DefaultAnalyticsService(new GeneralInformationService(), settingsService, notifications);
            var started = false;
            analytics.Started += (_, _) => started = true;
            analytics.Initialize();

            // Started before any browser is attached, so the prompt cannot go out yet.
            analytics.Start();
            var browser = new BrowserChannel();
            // Attaching the channel is what sends the waiting prompt.
            notifications.CommunicationChannel = browser;

            var prompt = Assert.Single(browser.Sent);
            Assert.Equal(NotificationType.AskToEnableAnalytics, prompt.payload.notificationType);
            // Nothing starts until the user answers.
            Assert.False(started);
            // Answering with result 1 fires Started and saves both flags.
            browser.Answer(prompt.payload.notificationId, 1);
            Assert.True(started);
            Assert.True(settingsService.Get().General.EnableAnalytics);
            Assert.True(settingsService.Get().Notifications.IsJoinAnalyticsNotificationAlreadyShown);
        }

        /// <summary>
        /// Records the messages the notifications service sends, and lets the test reply as the
        /// browser would.
        /// </summary>
        private class BrowserChannel : ICommunicationChannel<ShowNotificationPayload, NotificationResultPayload>
        {
            public List<MessageWithPayload<ShowNotificationPayload>> Sent { get; } = new List<MessageWithPayload<ShowNotificationPayload>>();

            public event EventHandler<MessageWithPayload<NotificationResultPayload>> Received;

            public void Send(MessageWithPayload<ShowNotificationPayload> message) => Sent.Add(message);

            /// <summary>
            /// Raises Received as though the browser had answered the notification with that id.
            /// </summary>
            public void Answer(string notificationId, int result) => Received?.Invoke(this,
                new MessageWithPayload<NotificationResultPayload>(MessageType.NotificationResult, new NotificationResultPayload { notificationId = notificationId, result = result }));
        }

        [Fact]
        public void Version1FileIsConvertedAndAFreshFileIsNot()
        {
            var (versions, storage, conversion) = SettingsServicesForNewUser();
            // A version 1 settings file, written before the conversion service reads it.
            storage.Write(FileAbout.AppSettings, @"{
                ""general"": { ""enableAutoUpdate"": false, ""enableAnalytics"": false },
                ""https"": { ""decryptHttpsTraffic"": true },
                ""connections"": { ""listenPort"": 8999, ""registerAsSystemProxyOnStartup"": false, ""allowRemoteComputersToConnect"": true },
                ""gateway"": { ""mode"": 3, ""proxy"": ""gw:1"", ""bypassList"": ""a"" },
                ""toolbar"": { ""decode"": true, ""stream"": true },
                ""notifications"": { ""isJoinAnalyticsNotificationAlreadyShown"": false } }");
            // Marks the file as version 1, so conversion has work to do.
            versions[Versionable.Settings] = 1;

            conversion.Initialize();
            conversion.EnsureLatestSettings();

            // Conversion raises the version to 2 and keeps every value from the old file.
            Assert.Equal(2u, versions[Versionable.Settings]);
            var converted = new JsonSerializer(NullLogger<JsonSerializer>.Instance).Deserialize<Models.Settings.Settings>(storage.Read(FileAbout.AppSettings));
            Assert.Equal(8999, converted.Connections.ListenPort);
            Assert.True(converted.Connections.AllowRemoteComputersToConnect);
            Assert.Equal("gw:1", converted.Gateway.Proxy);
            Assert.True(converted.Toolbar.Stream);
            Assert.False(converted.Notifications.IsJoinAnalyticsNotificationAlreadyShown);
            // Composer.FollowRedirects is absent from the old file and comes out true after
            // conversion.
            Assert.True(converted.Composer.FollowRedirects);

            var (freshVersions, freshStorage, freshConversion) = SettingsServicesForNewUser();
            var settingsService = new SettingsService(new FileSettingsPersister(new JsonSerializer(NullLogger<JsonSerializer>.Instance), freshStorage, null),
                new DefaultSettingsProvider(), new DefaultSettingsSanitizer(), new DefaultSettingsValidator(), freshVersions);
            // A fresh service writes its default file, already at the latest version.
            settingsService.Initialize();
            var written = freshStorage.Read(FileAbout.AppSettings);

            freshConversion.Initialize();
            freshConversion.EnsureLatestSettings();

            Assert.Equal(2u, freshVersions[Versionable.Settings]);
            // Conversion leaves the fresh file byte for byte as written.
            Assert.Equal(written, freshStorage.Read(FileAbout.AppSettings));
        }

        /// <summary>
        /// Every path in one folder, for a certificate apart from the running program's.
        /// </summary>
        private class FolderPaths : IPathsService
        {
            private readonly string folder;

            public FolderPaths(string folder) => this.folder = folder;

            /// <summary>
            /// Every file, whatever it is, resolves to RootCertificate.p12 in the folder, every
            /// directory to the folder itself, and external resources to null.
            /// </summary>
            public string GetPathTo(FileAbout file) => Path.Combine(folder, "RootCertificate.p12");

            public string GetPathTo(Services.Paths.Directory directory) => folder;

            public string GetPathTo(ExternalResource externalResource) => null;

            public void SetUserSpecificDirName(string uniqueId)
            {
            }
        }

        private static (IVersionsService, IFileStorage, SettingsConversionService) SettingsServicesForNewUser()
        {
            var paths = new DefaultPathsService(new GeneralInformationService());
            // A random directory name gives each call its own user folder.
            paths.SetUserSpecificDirName(Guid.NewGuid().ToString("N"));
            // The settings folder must exist before storage writes into it.
            System.IO.Directory.CreateDirectory(paths.GetPathTo(Services.Paths.Directory.Settings));
            var serializer = new JsonSerializer(NullLogger<JsonSerializer>.Instance);
            var storage = new DefaultFileStorage(paths, NullLogger<DefaultFileStorage>.Instance);
            var versions = new DefaultVersionsService(paths, serializer, storage);
            // Initialised before the conversion service is handed to the caller, so the version
            // can be read and set at once.
            versions.Initialize();
            return (versions, storage, new SettingsConversionService(versions, serializer, storage));
        }

        private static async Task<JObject> GetSettings(HttpClient client) =>
            JObject.Parse(await client.GetStringAsync("api/Settings"));

        private static Task<HttpResponseMessage> PostSettings(HttpClient client, JObject settings) =>
            Post(client, "api/Settings", settings.ToString());

        /// <summary>
        /// Posts JSON without checking the status; callers check it where it matters.
        /// </summary>
        private static Task<HttpResponseMessage> Post(HttpClient client, string url, string json) =>
            client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
    }
}
