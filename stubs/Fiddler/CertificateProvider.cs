// Stand-in for the capture engine's certificate provider: makes a self-signed root certificate with
// System.Security.Cryptography and keeps it, with its private key, in a PKCS#12 file.

using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Fiddler
{
    public interface ICertificateProvider5
    {
        bool HasRootCertificate();

        bool CreateRootCertificate();

        void WriteRootCertificateAndPrivateKeyToPkcs12File(string filename, string password = null);

        void ReadRootCertificateAndPrivateKeyFromPkcs12File(string filename, string password);

        bool ClearCertificateCache(bool clearRootCertificate);
    }

    public class CertificateProvider : ICertificateProvider5
    {
        /// <summary>
        /// The message of the <see cref="IOException"/> thrown when a PKCS#12 file cannot be read with
        /// the given password; the program matches it.
        /// </summary>
        private const string WrongPasswordMessage = "PKCS12 key store MAC invalid - wrong password or corrupted file.";

        private const string RootSubject = "CN=Debugging Proxy Root, O=Debugging Proxy, OU=Created locally";

        private readonly object syncRoot = new object();
        private X509Certificate2 rootCertificate;

        public bool HasRootCertificate()
        {
            lock (syncRoot)
            {
                return rootCertificate != null;
            }
        }

        /// <summary>
        /// Makes a new root certificate authority (RSA 2048, SHA-256, valid for ten years) that replaces
        /// the one held.
        /// </summary>
        public bool CreateRootCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest(RootSubject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(
                    X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, true));
                request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

                DateTimeOffset now = DateTimeOffset.UtcNow;
                X509Certificate2 certificate = request.CreateSelfSigned(now.AddDays(-1), now.AddYears(10));
                SetRoot(certificate);
            }

            return true;
        }

        /// <summary>
        /// Writes the root certificate and its private key; a null or empty password writes the file
        /// without one. Throws <see cref="InvalidOperationException"/> when no root certificate is held.
        /// </summary>
        public void WriteRootCertificateAndPrivateKeyToPkcs12File(string filename, string password = null)
        {
            byte[] data;
            lock (syncRoot)
            {
                if (rootCertificate == null)
                {
                    throw new InvalidOperationException("There is no root certificate to write.");
                }

                data = rootCertificate.ExportPkcs12(Pkcs12ExportPbeParameters.Pbes2Aes256Sha256,
                    string.IsNullOrEmpty(password) ? null : password);
            }

            File.WriteAllBytes(filename, data);
        }

        /// <summary>
        /// Reads the root certificate and its private key and holds them. A file that cannot be read
        /// with this password (or is not PKCS#12 data) throws an <see cref="IOException"/> with
        /// <see cref="WrongPasswordMessage"/>, the cryptographic error as its inner exception; a missing
        /// file throws <see cref="FileNotFoundException"/>.
        /// </summary>
        public void ReadRootCertificateAndPrivateKeyFromPkcs12File(string filename, string password)
        {
            byte[] data = File.ReadAllBytes(filename);
            X509Certificate2 certificate;
            try
            {
                certificate = X509CertificateLoader.LoadPkcs12(data,
                    string.IsNullOrEmpty(password) ? null : password, X509KeyStorageFlags.Exportable);
            }
            catch (CryptographicException ex)
            {
                throw new IOException(WrongPasswordMessage, ex);
            }

            SetRoot(certificate);
        }

        /// <summary>
        /// Forgets the root certificate; no other certificates are cached. Every caller passes
        /// true for clearRootCertificate, which is not read.
        /// </summary>
        public bool ClearCertificateCache(bool clearRootCertificate)
        {
            SetRoot(null);
            return true;
        }

        private void SetRoot(X509Certificate2 certificate)
        {
            lock (syncRoot)
            {
                rootCertificate?.Dispose();
                rootCertificate = certificate;
            }
        }
    }
}
