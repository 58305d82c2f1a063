/*
 * Builds a certificate password by joining the machine name with the resolved path of the
 * DotFiddler directory, hashing the UTF-8 bytes with SHA-256 and decoding the 32 hash bytes back
 * as UTF-8 text. Any exception is logged and reported as failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Fiddler.WebUi.Extensions;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.Certificates
{
    internal class SimpleCertificatePasswordProvider : ICertificatePasswordProvider
    {
        private readonly IPathsService pathsService;
        private readonly ILogger<SimpleCertificatePasswordProvider> logger;

        public SimpleCertificatePasswordProvider(IPathsService pathsService,
            ILogger<SimpleCertificatePasswordProvider> logger)
        {
            this.pathsService = pathsService;
            this.logger = logger;
        }


        public bool TryGetPassword(out string password)
        {
            try
            {
                // The result depends only on these two strings, so repeated calls on one machine
                // with the same path return the same password.
                string machine = Environment.MachineName;
                string dotFiddler = pathsService.GetPathTo(Directory.DotFiddler);
                byte[] buffer = Encoding.UTF8.GetBytes(machine + dotFiddler);
                byte[] hash = SHA256.Create().ComputeHash(buffer);
                password = Encoding.UTF8.GetString(hash);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, ex.Message);
            }

            // The out parameter must be assigned on every path, so failure yields an empty string
            // with false.
            password = string.Empty;
            return false;
        }
    }
}
