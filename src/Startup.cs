/*
 * Wires up the web application: it registers services and SignalR with the MessagePack protocol,
 * builds the request pipeline, and hooks callbacks into the host lifetime. Configure attaches a
 * file logging provider built from the settings Program placed in configuration, and creates the
 * logger that receives log strings from FiddlerApplication. After the server has started, a fixed
 * sequence initializes FiddlerApplication and the registered services. When the host stops, the
 * code detaches the log handler, stops the proxy if it is listening, and disposes the logger
 * factory.
 */
using System;
using System.Reactive.Subjects;
using Fiddler.ProxyServices.Extensions;
using Fiddler.WebUi.Constants;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Helpers;
using Fiddler.WebUi.Hubs;
using Fiddler.WebUi.Logging;
using Fiddler.WebUi.Middlewares;
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Services.Composer;
using Fiddler.WebUi.Services.Core;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.NetworkInformation;
using Fiddler.WebUi.Services.RelatedSessions;
using Fiddler.WebUi.Services.Sessions.SessionArchiving;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Services.Users;
using Fiddler.WebUi.Store;
using Fiddler.WebUi.Store.States;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace Fiddler.WebUi
{
    [MessagePackObject]
    public class Startup
    {
        public Startup(IConfiguration configuration) => Configuration = configuration;

        [Key("configuration")]
        public IConfiguration Configuration { get; }
        /// <summary>
        /// Assigned in Configure. It must exist before ApplicationStarted fires, because the log
        /// handler attached there writes through it.
        /// </summary>
        private ILogger FiddlerCoreLogger { get; set; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services
                .AddCors(options =>
                {
                    // This name must match the one passed to UseCors in Configure.
                    options.AddPolicy("CorsPolicy",
                        builder => builder.AllowAnyMethod().AllowAnyHeader()
                            .WithOrigins("*")
                        );
                });
            services.AddMvc().AddNewtonsoftJson();
            services
                .AddCertificateProvider()
                .AddFiddlerProxyManager()
                .AddProxyServices();
            services.AddFileSystemService();
            services.AddSettingsServices();
            services.AddCertificateServices();
            services.AddAnalytics();
            services.AddExtensionsClasses();
            services.AddSerialization();
            services.AddStringEncoding();
            services.AddPathsService();
            services.AddFileStorage();
            services.AddVersionsService();
            services.AddGeneralInformation();
            services.AddSessionTranscodersLoader();
            services.AddSessionStorageFormatsProvider();
            services.AddSessionUtilities();
            services.AddClientCommunication();
            // Each singleton is a single instance per container, shared by controllers, the hub
            // and the lifetime callbacks.
            services.AddSingleton<UsersService>();
            services.AddSingleton<ComposerCollectionsService>();
            services.AddSingleton<RequestMetadataStreamingService>();
            services.AddSingleton<SnippetsForCompositionService>();
            services.AddSingleton<AttachmentsService>();
            services.AddSingleton<RelatedSessionsService>();
            services.AddSingleton<LiveSessionsRepository>();
            services.AddSingleton<SnapshotsRepository>();
            services.AddSingleton<SessionDataService>();
            services.AddSingleton<FiddlerStore>();
            services.AddInspectors();
            // Registering the static instance means anything resolved from DI shares the same
            // object, and so the same token, that Program runs the host on and that Ctrl+C
            // triggers.
            services.AddSingleton(NetworkInformationService.Instance);
            services.AddProxyManager();
            services.AddSingleton(ShutdownService.Instance);

            services.AddSignalR(options =>
                {
                    options.EnableDetailedErrors = true;
                    // A null limit removes the size cap on messages received from clients.
                    options.MaximumReceiveMessageSize = null;
                })
                .AddMessagePackProtocol(options =>
                {
                    // The contractless resolver lets types without MessagePack attributes cross
                    // the hub.
                    options.SerializerOptions = options.SerializerOptions.WithResolver(ContractlessStandardResolver.Instance);
                });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app,
            IWebHostEnvironment env,
            IHostApplicationLifetime applicationLifetime,
            ILoggerFactory loggerFactory)
        {
            // Reads the log path and size from configuration, where Program put them with
            // UseSetting.
            ConfigureFileLoggingProvider(loggerFactory);
            FiddlerCoreLogger = loggerFactory.CreateLogger(LoggingConstants.FiddlerCoreLoggerCategory);

            // Run custom code when the application has started and when it is stopping
            applicationLifetime.ApplicationStarted.Register(() => ConfigureCustomStartupCode(app.ApplicationServices));
            // Both callbacks capture the root service provider. The startup one runs only once the
            // server has started, not while Configure is running.
            applicationLifetime.ApplicationStopping.Register(() => ConfigureCustomShutdownCode(app.ApplicationServices, loggerFactory));

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
            }

            app.Use(async (context, next) =>
            {
                // Added to every response that reaches this middleware.
                context.Response.Headers.Add("fiddler-orchestra-generated", "*");
                await next.Invoke();
            });
            app.UseShutdownRequestHandler();

            app.UseRouting();
            // Between routing and the endpoints, so the policy applies to the controllers and the hub.
            app.UseCors("CorsPolicy");
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller}/{action=Index}/{id?}");

                // Hub clients use the MessagePack protocol configured in ConfigureServices.
                endpoints.MapHub<FiddlerHub>("/fiddlerhub");
            });

            app.UseWebSockets();
            // A middleware instance, and so a send queue, for each connection: each window gets its own messages.
            app.Map("/ws/uiState", (buider) => buider.Use(next => context =>
                ActivatorUtilities.CreateInstance<UIStateMiddleware>(app.ApplicationServices, next).Invoke(context)));
        }

        private void ConfigureCustomStartupCode(IServiceProvider serviceProvider)
        {
            // Attached before the initialization calls, so anything they log is forwarded to
            // FiddlerCoreLogger.
            FiddlerApplication.Log.OnLogString += OnFiddlerApplicationLogString;
            FiddlerApplication.InitConnectoids();
            FiddlerApplication.oSAZProvider = new DefaultSAZProvider();

            // The callback is synchronous, so sign-in is awaited by blocking, and it completes
            // before the directories are created.
            serviceProvider.GetRequiredService<UsersService>().SignInAsync().GetAwaiter().GetResult();
            serviceProvider.GetRequiredService<IFileSystemService>().InitializeDirectories();
            serviceProvider.GetRequiredService<IVersionsService>().Initialize();
            var settingsConversionService = serviceProvider.GetRequiredService<ISettingsConversionService>();
            // Settings conversion initializes and then ensures the latest settings, and both steps
            // run before ISettingsService.Initialize. Keep that order when adding steps.
            settingsConversionService.Initialize();
            settingsConversionService.EnsureLatestSettings();
            serviceProvider.GetRequiredService<ISettingsService>().Initialize();
            serviceProvider.GetRequiredService<IFiddlerApplicationSettingsSynchronizer>().Initialize();
            serviceProvider.GetRequiredService<IProxyManager>().Initialize();
            serviceProvider.GetRequiredService<ICertificateManager>().Initialize();
            var analyticsService = serviceProvider.GetRequiredService<IAnalyticsService>();
            analyticsService.Initialize();
            serviceProvider.GetRequiredService<IFeatureTrackingService>().Initialize();
            // Analytics starts only after both it and feature tracking have been initialized.
            analyticsService.Start();
            serviceProvider.GetRequiredService<SnapshotsRepository>().Initialize();
            serviceProvider.GetRequiredService<SessionDataService>().Initialize();

            // Printed only if every step above returns. An exception in any of them leaves it
            // unprinted.
            Console.WriteLine("Server ready");
        }
        private void ConfigureCustomShutdownCode(IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        {
            // Detached first, so no log string is forwarded to a logger whose factory is disposed
            // below.
            FiddlerApplication.Log.OnLogString -= OnFiddlerApplicationLogString;

            var proxyManager = serviceProvider.GetRequiredService<IProxyManager>();
            // Stop is called only while the proxy is listening.
            if (proxyManager.IsProxyListening)
                proxyManager.Stop();

            // Disposed last, so the steps above can still log.
            loggerFactory.Dispose();
        }

        private void OnFiddlerApplicationLogString(object obj, LogEventArgs args)
        {
            // Each FiddlerApplication log string becomes an Information entry under the
            // FiddlerCoreLoggerCategory category.
            FiddlerCoreLogger.LogInformation(args.LogString);
        }

        private void ConfigureFileLoggingProvider(ILoggerFactory loggerFactory)
        {
            var logFilePath = Configuration.GetValue<string>(LoggingConstants.LogFilePathPropertyName);
            // GetValue<long> parses the string that Program stored. A missing setting yields 0.
            var logMaxSize = Configuration.GetValue<long>(LoggingConstants.LogMaxSizePropertyName);

            loggerFactory.AddProvider(new FileLoggerProvider(logFilePath, logMaxSize));
        }
    }
}
