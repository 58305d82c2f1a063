/*
 * Offers Initialize and EnsureLatestSettings for converting settings.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISettingsConversionService
    {
        void EnsureLatestSettings();
        void Initialize();
    }
}
