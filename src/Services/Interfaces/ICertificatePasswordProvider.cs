/*
 * Supplies a certificate password through the try pattern: a bool result plus an out value.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ICertificatePasswordProvider
    {
        bool TryGetPassword(out string password);
    }
}
