using System;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Versions;

namespace Fiddler.WebUi.Services.Settings
{
    /// <summary>
    /// Holds the current settings, stored in the user's settings file. Get hands out copies, so a
    /// caller's edits take effect only through TrySet.
    /// </summary>
    internal class SettingsService : ISettingsService
    {
        private readonly ISettingsPersister settingsPersister;
        private readonly IDefaultSettingsProvider defaultSettingsProvider;
        private readonly ISettingsSanitizer settingsSanitizer;
        private readonly ISettingsValidator settingsValidator;
        private readonly IVersionsService versionsService;
        private readonly object settingsLock = new object();

        private Models.Settings.Settings settings;

        public event EventHandler<SettingsChangedEventArgs> SettingsChanged;

        public SettingsService(ISettingsPersister settingsPersister, IDefaultSettingsProvider defaultSettingsProvider,
            ISettingsSanitizer settingsSanitizer, ISettingsValidator settingsValidator, IVersionsService versionsService)
        {
            this.settingsPersister = settingsPersister;
            this.defaultSettingsProvider = defaultSettingsProvider;
            this.settingsSanitizer = settingsSanitizer;
            this.settingsValidator = settingsValidator;
            this.versionsService = versionsService;
        }

        /// <summary>
        /// Must run after the settings conversion, so the file read here is in the current layout.
        /// A first run writes the defaults.
        /// </summary>
        public void Initialize()
        {
            lock (settingsLock)
            {
                if (settingsPersister.HasFile())
                {
                    // The serializer gives null for a file it cannot read.
                    settings = settingsPersister.Read() ?? defaultSettingsProvider.GetDefaultSettings();
                }
                else
                {
                    settings = defaultSettingsProvider.GetDefaultSettings();
                    Save(settings);
                }
            }
        }

        public Models.Settings.Settings Get()
        {
            lock (settingsLock)
            {
                return (Models.Settings.Settings)settings.Clone();
            }
        }

        /// <summary>
        /// Sanitizes the given object in place, then validates it; on failure nothing is applied.
        /// SettingsChanged is raised outside the lock, after the file has been written.
        /// </summary>
        public bool TrySet(Models.Settings.Settings newSettings, out string[] errors)
        {
            settingsSanitizer.Sanitize(newSettings);
            var validationResult = settingsValidator.Validate(newSettings);
            if (!validationResult.IsSuccessful)
            {
                errors = validationResult.Errors;
                return false;
            }

            Models.Settings.Settings oldSettings;
            Models.Settings.Settings currentSettings;
            lock (settingsLock)
            {
                oldSettings = settings;
                settings = (Models.Settings.Settings)newSettings.Clone();
                Save(settings);
                currentSettings = (Models.Settings.Settings)settings.Clone();
            }

            errors = Array.Empty<string>();
            SettingsChanged?.Invoke(this, new SettingsChangedEventArgs(oldSettings, currentSettings));
            return true;
        }

        public bool IsAutoUpdateEnabled()
        {
            lock (settingsLock)
            {
                return settings.General.EnableAutoUpdate;
            }
        }

        /// <summary>
        /// The first write of the file records the current settings version, so a file written in
        /// the current layout is never converted.
        /// </summary>
        private void Save(Models.Settings.Settings settingsToSave)
        {
            var isNewFile = !settingsPersister.HasFile();
            settingsPersister.Write(settingsToSave);
            if (isNewFile)
            {
                versionsService[Versionable.Settings] = versionsService.CurrentVersions[Versionable.Settings];
            }
        }
    }
}
