/*
 * Exposes one Initialize method for synchronizing settings with the application.
 */
namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IFiddlerApplicationSettingsSynchronizer
    {
        void Initialize();
    }
}
