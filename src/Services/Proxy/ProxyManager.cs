/*
 * Wraps the engine's start and stop and keeps a separate capture flag. The proxy counts as
 * attached only while it is listening and that flag is on.
 */
using System;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.Proxy
{
    /// <summary>
    /// Starts and stops the engine's listener on the port from the connections settings.
    /// </summary>
    internal class ProxyManager : IProxyManager
    {
        private readonly ISettingsService settingsService;
        private readonly ILogger<ProxyManager> logger;
        private bool isCapturing;

        public ProxyManager(ISettingsService settingsService, ILogger<ProxyManager> logger)
        {
            this.settingsService = settingsService;
            this.logger = logger;
        }

        public bool IsProxyListening => FiddlerApplication.IsStarted();

        public bool IsProxyAttached => this.IsProxyListening && this.isCapturing;

        public void Initialize()
        {
            this.TryStart();
        }

        public bool TryStart()
        {
            try
            {
                // The port is read from the settings on every call, so Restart picks up a changed
                // listen port.
                FiddlerApplication.Startup(this.settingsService.Get().Connections.ListenPort);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and returned as false instead of being thrown. Initialize
                // and Restart ignore that result, so callers check IsProxyListening instead.
                this.logger.LogError(ex, ex.Message);
                return false;
            }
        }

        public void Stop()
        {
            FiddlerApplication.Shutdown();
            this.logger.LogInformation("The proxy listener stopped.");
        }

        public void Restart()
        {
            this.Stop();
            this.TryStart();
        }

        public bool ToggleCapturing()
        {
            // Only flips the flag. The listener is left alone, and Stop does not reset the flag.
            this.isCapturing = !this.isCapturing;
            return this.isCapturing;
        }
    }
}
