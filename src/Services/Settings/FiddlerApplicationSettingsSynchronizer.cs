/*
 * Mirrors the toolbar Stream flag into Fiddler's buffer-responses preference, inverted, so
 * streaming on means buffering off. Initialize pushes the current value once and then keeps the
 * preference updated on every settings change.
 */
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.Settings
{
    internal class FiddlerApplicationSettingsSynchronizer : IFiddlerApplicationSettingsSynchronizer
    {
        private const string bufferResponsesPrefName = "fiddler.ui.rules.bufferresponses";

        private readonly ISettingsService settingsService;

        public FiddlerApplicationSettingsSynchronizer(ISettingsService settingsService)
        {
            this.settingsService = settingsService;
        }

        private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            var value = !e.NewSettings.Toolbar.Stream;
            Fiddler.FiddlerApplication.Prefs.SetBoolPref(bufferResponsesPrefName, value);
        }

        public void Initialize()
        {
            // Removing the handler before adding it keeps repeated Initialize calls from
            // subscribing twice.
            settingsService.SettingsChanged -= OnSettingsChanged;
            settingsService.SettingsChanged += OnSettingsChanged;

            var value = !settingsService.Get().Toolbar.Stream;
            Fiddler.FiddlerApplication.Prefs.SetBoolPref(bufferResponsesPrefName, value);
        }
    }
}
