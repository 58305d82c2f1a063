using System;
using System.Threading.Tasks;
using Fiddler.ProxyServices.Extensions;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Hubs;
using Fiddler.WebUi.Models.Notifications;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Settings;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.Certificates
{
    /// <summary>
    /// Keeps the root certificate in step with the DecryptHttpsTraffic setting, loading it from
    /// disk or creating it, and asks the browser client whether to replace a certificate that
    /// cannot be read.
    /// </summary>
    internal class DefaultCertificateManager : ICertificateManager
    {
        private readonly ISettingsService settingsService;
        private readonly ICertificateProvider5 certificateProvider;
        private readonly IFileStorage fileStorage;
        private readonly IPathsService pathsService;
        private readonly ICertificatePasswordProvider passwordProvider;
        private readonly ILogger<DefaultCertificateManager> logger;
        private readonly IHubContext<FiddlerHub> hubContext;

        public DefaultCertificateManager(ISettingsService settingsService, ICertificateProvider5 certificateProvider,
            IFileStorage fileStorage, IPathsService pathsService, ICertificatePasswordProvider passwordProvider,
            ILogger<DefaultCertificateManager> logger, IHubContext<FiddlerHub> hubContext)
        {
            this.settingsService = settingsService;
            this.certificateProvider = certificateProvider;
            this.fileStorage = fileStorage;
            this.pathsService = pathsService;
            this.passwordProvider = passwordProvider;
            this.logger = logger;
            this.hubContext = hubContext;
        }

        public void Initialize()
        {
            // allow only one handler registered for the SettingsChanged event
            settingsService.SettingsChanged -= OnSettingsChanged;
            settingsService.SettingsChanged += OnSettingsChanged;

            // When decryption is off at startup, no certificate is loaded; turning it on later
            // reaches EnsureRootCertificate through OnSettingsChanged.
            if (settingsService.Get().Https.DecryptHttpsTraffic)
                EnsureRootCertificate();
        }


        /// <summary>
        /// Checks if the root certificate exists, and if not,
        /// ties to read it from the file on disk.
        /// Otherwise, creates a new cert, stored in memory and on disk.
        /// </summary>
        public void EnsureRootCertificate()
        {
            // nothing to do
            if (certificateProvider.HasRootCertificate())
                return;

            // prepare the file information
            string filename = pathsService.GetPathTo(FileAbout.RootCertificate);

            // try reading root cert from disk, if it exists
            if (fileStorage.Exists(filename))
            {
                // An existing file is never overwritten here; a replacement only happens after the
                // user agrees in HandleReadRootCertException.
                TryReadRootCertificate(filename);
                return;
            }


            // create a new root certificate and store it for future use
            certificateProvider.CreateRootCertificate();
            certificateProvider.WriteRootCertificateAndPrivateKeyToPkcs12File(filename);
        }


        public void DeleteRootCertificate()
        {
            //delete the cert if it exists
            string filename = pathsService.GetPathTo(FileAbout.RootCertificate);
            if (fileStorage.Exists(filename))
                fileStorage.Delete(FileAbout.RootCertificate);

            // also clear any caches in memory
            certificateProvider.ClearCertificateCache(true);
        }

        private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // Acts only on a false-to-true change, so saving settings with decryption already on
            // does not reload the certificate.
            if (e.OldSettings.Https.DecryptHttpsTraffic == false && e.NewSettings.Https.DecryptHttpsTraffic)
                EnsureRootCertificate();
        }


        /// <summary>
        ///     Tries to read the root certificate and private key
        ///     from the specified file.
        /// </summary>
        private void TryReadRootCertificate(string filename, string password = null)
        {
            try
            {
                // A null password is tried first; only a MAC failure falls back to the per-machine
                // password.
                certificateProvider.ReadRootCertificateAndPrivateKeyFromPkcs12File(filename, password);
            }
            catch (System.IO.IOException ex) when
                (ex.Message == "PKCS12 key store MAC invalid - wrong password or corrupted file.")
            {
                // The fallback password is tried once: the recursive call passes a non-empty
                // password, so a second MAC failure goes straight to the error handler.
                if (string.IsNullOrEmpty(password))
                {
                    // try and read password from file
                    if (passwordProvider.TryGetPassword(out string passwordFromFile))
                    {
                        if (!string.IsNullOrEmpty(passwordFromFile))
                        {
                            TryReadRootCertificate(filename, passwordFromFile);
                            return;
                        }
                    }
                }

                // The returned task is not awaited, so this method returns before the user has
                // answered the prompt.
                HandleReadRootCertException(ex, filename);
                return;
            }
            catch (Exception ex)
            {
                // this could just be a changed password for a password-encrypted file that the cert
                // was generated from. In this case, we can create a new certificate.
                HandleReadRootCertException(ex, filename);
                return;
            }

            // if we used a password to open the cert, we want to rewrite it without a password
            if (!string.IsNullOrEmpty(password))
                TryRewriteCertWithoutPassword(filename);
        }

        private async Task HandleReadRootCertException(Exception ex, string filename)
        {
            // Decryption is switched off before asking, so traffic is not decrypted while no
            // usable certificate is loaded.
            SetDecryptHttpsTrafficSettingTo(false);
            logger.LogError(ex, ex.Message);

            var angularClient = hubContext.Clients.Client(FiddlerHub.angularConnectionId);
            // Waits for the browser client's yes/no answer to the prompt.
            bool generateNewCert = await angularClient.SendWithResponse<bool>("showNotification",
                NotificationType.HttpsRootCertPermission,
                $"Your Fiddler SSL/TLS root certificate could not be read. Do you want Fiddler to generate a new certificate?\r\n\r\nThe following error occurred, while trying to read your old one:\r\n{ex.Message}");

            if (generateNewCert)
            {
                certificateProvider.CreateRootCertificate();
                // The setting is turned back on only when the new certificate reached disk;
                // otherwise decryption stays off and the user sees the rewrite error instead.
                if (TryRewriteCertWithoutPassword(filename))
                {
                    SetDecryptHttpsTrafficSettingTo(true);
                    angularClient.SendWithResponse<bool>("showNotification",
                        NotificationType.HttpsRootCertSuccess,
                        "The new certificate has been generated. You can now export it to your desktop and trust it.");
                }
            }
        }

        /// <summary>
        /// Read-modify-write of the whole settings object; the TrySet result is discarded.
        /// </summary>
        private void SetDecryptHttpsTrafficSettingTo(bool decrypt)
        {
            var settings = settingsService.Get();
            settings.Https.DecryptHttpsTraffic = decrypt;
            settingsService.TrySet(settings, out _);
        }

        /// <summary>
        /// Writes the in-memory certificate with no password, so later loads succeed without the
        /// per-machine password. Returns false after logging and notifying the client of any
        /// failure.
        /// </summary>
        private bool TryRewriteCertWithoutPassword(string filename)
        {
            try
            {
                // The old file is removed before the write; if the write then fails, no
                // certificate file is left on disk.
                fileStorage.Delete(filename);
                certificateProvider.WriteRootCertificateAndPrivateKeyToPkcs12File(filename);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
                var angularClient = hubContext.Clients.Client(FiddlerHub.angularConnectionId);
                angularClient.SendWithResponse<bool>("showNotification",
                    NotificationType.HttpsRootCertError,
                    $"Fiddler could not rewrite the SSL/TLS root certificate.\r\n\r\nThe following error occurred:\r\n{ex.Message}");
            }

            return false;
        }
    }
}
