/*
 * Initializes certificate handling, and ensures or deletes the root certificate.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ICertificateManager
    {
        void Initialize();
        void EnsureRootCertificate();
        void DeleteRootCertificate();
    }
}
