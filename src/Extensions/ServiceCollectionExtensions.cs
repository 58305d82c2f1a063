/*
 * Registers the program's services in the dependency-injection container, one method per area, so
 * that startup code can chain the calls. Each method maps an interface to its implementation, or
 * registers a class by itself, through AddSingleton. The container then creates one instance the
 * first time it is asked for and hands that same instance to every consumer for the life of the
 * provider. Every method returns the collection it was given, which is what lets the calls chain.
 * Since no interface here is registered twice, the order in which the groups are added does not
 * change what gets resolved.
 */
using Fiddler.WebUi.Services.Analytics;
using Fiddler.WebUi.Services.BinarySerialization;
using Fiddler.WebUi.Services.Certificates;
using Fiddler.WebUi.Services.Communication;
using Fiddler.WebUi.Services.FileSystem;
using Fiddler.WebUi.Services.GeneralInformation;
using Fiddler.WebUi.Services.Inspectors;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Notifications;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Proxy;
using Fiddler.WebUi.Services.Serialization;
using Fiddler.WebUi.Services.Sessions.SessionArchiving;
using Fiddler.WebUi.Services.Sessions.SessionTranscoding;
using Fiddler.WebUi.Services.Sessions.SessionUtilities;
using Fiddler.WebUi.Services.Settings;
using Fiddler.WebUi.Services.Storage;
using Fiddler.WebUi.Services.Versions;
using Microsoft.Extensions.DependencyInjection;

namespace Fiddler.WebUi.Extensions
{
    /// <summary>
    /// The program's service registrations, one group for each call in Startup. Every service is a
    /// singleton.
    /// </summary>
    internal static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Consumers depend only on IFileSystemService, so changing the implementation on this line
        /// changes it for every one of them.
        /// </summary>
        public static IServiceCollection AddFileSystemService(this IServiceCollection services) =>
            services.AddSingleton<IFileSystemService, DefaultFileSystemService>();

        /// <summary>
        /// Each of the seven settings parts is its own singleton, so any state that one of them
        /// keeps is shared by all of its consumers.
        /// </summary>
        public static IServiceCollection AddSettingsServices(this IServiceCollection services) =>
            services
                .AddSingleton<ISettingsService, SettingsService>()
                .AddSingleton<ISettingsPersister, FileSettingsPersister>()
                .AddSingleton<ISettingsValidator, DefaultSettingsValidator>()
                .AddSingleton<ISettingsSanitizer, DefaultSettingsSanitizer>()
                .AddSingleton<IDefaultSettingsProvider, DefaultSettingsProvider>()
                .AddSingleton<ISettingsConversionService, SettingsConversionService>()
                .AddSingleton<IFiddlerApplicationSettingsSynchronizer, FiddlerApplicationSettingsSynchronizer>();

        public static IServiceCollection AddCertificateServices(this IServiceCollection services) =>
            services
                .AddSingleton<ICertificateManager, DefaultCertificateManager>()
                .AddSingleton<ICertificatePasswordProvider, SimpleCertificatePasswordProvider>();

        public static IServiceCollection AddAnalytics(this IServiceCollection services) =>
            services
                .AddSingleton<IAnalyticsService, DefaultAnalyticsService>()
                .AddSingleton<IFeatureTrackingService, DefaultFeatureTrackingService>();

        /// <summary>
        /// SessionExtensions is registered as its own concrete type with no interface, so consumers
        /// must ask for SessionExtensions itself.
        /// </summary>
        public static IServiceCollection AddExtensionsClasses(this IServiceCollection services) =>
            services.AddSingleton<SessionExtensions>();

        public static IServiceCollection AddSerialization(this IServiceCollection services) =>
            services.AddSingleton<ISerializer, JsonSerializer>();

        public static IServiceCollection AddStringEncoding(this IServiceCollection services) =>
            services.AddSingleton<IStringEncoder, Utf8StringEncoder>();

        public static IServiceCollection AddPathsService(this IServiceCollection services) =>
            services.AddSingleton<IPathsService, DefaultPathsService>();

        public static IServiceCollection AddFileStorage(this IServiceCollection services) =>
            services.AddSingleton<IFileStorage, DefaultFileStorage>();

        public static IServiceCollection AddVersionsService(this IServiceCollection services) =>
            services.AddSingleton<IVersionsService, DefaultVersionsService>();

        public static IServiceCollection AddGeneralInformation(this IServiceCollection services) =>
            services.AddSingleton<IGeneralInformationService, GeneralInformationService>();

        public static IServiceCollection AddSessionTranscodersLoader(this IServiceCollection services) =>
            services.AddSingleton<ISessionTranscodersLoader, SessionTranscodersLoader>();

        public static IServiceCollection AddSessionStorageFormatsProvider(this IServiceCollection services) =>
            services.AddSingleton<ISessionStorageFormatsProvider, SessionStorageFormatsProvider>();

        public static IServiceCollection AddSessionUtilities(this IServiceCollection services) =>
            services
                .AddSingleton<IMarkSessionUtils, MarkSessionUtils>()
                .AddSingleton<ISessionTransportOptionsComposer, SessionTransportOptionsComposer>()
                .AddSingleton<ISessionsImporter, SessionsImporter>()
                .AddSingleton<ISessionsExporter, SessionsExporter>();

        /// <summary>
        /// Notification ids come from GuidGenerator through INotificationIdGenerator, so replacing
        /// that one mapping changes how every notification id is made.
        /// </summary>
        public static IServiceCollection AddClientCommunication(this IServiceCollection services) =>
            services
                .AddSingleton<IClientCommunicationService, ClientCommunicationService>()
                .AddSingleton<INotificationIdGenerator, GuidGenerator>()
                .AddSingleton<INotificationsService, NotificationsService>();

        /// <summary>
        /// The inspectors are concrete classes with no shared interface here, so each one is
        /// requested by its own type and a new inspector needs a line of its own.
        /// </summary>
        public static IServiceCollection AddInspectors(this IServiceCollection services) =>
            services
                .AddSingleton<HeadersInspector>()
                .AddSingleton<BodyInspector>()
                .AddSingleton<RawInspector>()
                .AddSingleton<ImageInspector>();

        /// <summary>
        /// ProxyManager keeps its capture flag in instance state, so it must stay a singleton for
        /// every caller to see the same flag.
        /// </summary>
        public static IServiceCollection AddProxyManager(this IServiceCollection services) =>
            services.AddSingleton<IProxyManager, ProxyManager>();
    }
}
