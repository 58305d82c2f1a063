/*
 * Upgrades a stored settings file to the current settings version. Initialize must run first,
 * because it records the stored version that both the settings class and the first converter are
 * chosen by. EnsureLatestSettings acts only when the file exists and the stored version differs
 * from the current one. It finds by reflection the concrete settings class tagged with the stored
 * version and deserializes the file into it. It then chains every converter whose input version is
 * at least the stored one, in ascending order. Finally it updates the stored version and writes
 * the result back to the same file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fiddler.WebUi.CustomExceptions;
using Fiddler.WebUi.Services.Interfaces;
using Fiddler.WebUi.Services.Paths;
using Fiddler.WebUi.Services.Versions;
using Fiddler.WebUi.SettingsConversion;
using Fiddler.WebUi.SettingsConversion.Interfaces;

namespace Fiddler.WebUi.Services.Settings
{
    internal class SettingsConversionService : ISettingsConversionService
    {
        private readonly IVersionsService versionsService;
        private readonly ISerializer serializer;
        private readonly IFileStorage fileStorage;

        /// <summary>
        /// Stays 0 until Initialize runs.
        /// </summary>
        private uint systemSettingsVersion;

        public SettingsConversionService(IVersionsService versionsService, ISerializer serializer, IFileStorage fileStorage)
        {
            this.versionsService = versionsService;
            this.serializer = serializer;
            this.fileStorage = fileStorage;
        }

        public void Initialize()
        {
            systemSettingsVersion = versionsService[Versionable.Settings];
        }

        public void EnsureLatestSettings()
        {
            // The && short-circuits, so with no settings file the version check is skipped
            // entirely.
            if (fileStorage.Exists(FileAbout.AppSettings) && NeedToConvertSettings())
            {
                var convertedSettings = ConvertSystemSettingsToLatest();
                SaveConvertedSettings(convertedSettings);
            }
        }

        private ISettings ConvertSystemSettingsToLatest()
        {
            var assemblyTypes = typeof(ISettingsConverter<,>).Assembly.GetTypes();
            var systemSettings = GetSystemSettings(assemblyTypes);
            var allSettingsConverters = GetSettingsConverters(assemblyTypes);

            // The last converter must produce the current settings version
            if (versionsService.CurrentVersions[Versionable.Settings] != allSettingsConverters.Last().OutputSettingsVersion)
            {
                // This check runs before any conversion or write, so on a mismatch the file is
                // left as it was. If no converter qualifies, Last() throws instead.
                throw new NonMatchingSettingsVersionsException();
            }

            // Convert the settings through all conversions from the current version to the latest
            ISettings currentSettings = systemSettings;
            // Example: stored version 1 and current version 3 runs the converters with input
            // versions 1 and 2, in that order. The converter sequence is a lazy query, so Last()
            // above and this loop each create their own converter instances.
            foreach (var settingsConverter in allSettingsConverters)
            {
                currentSettings = settingsConverter.Convert(currentSettings);
            }

            // Reassign the settings version value
            versionsService[Versionable.Settings] = versionsService.CurrentVersions[Versionable.Settings];

            // By this point the version has already been set to current, but nothing is written
            // until SaveConvertedSettings.
            return currentSettings;
        }

        /// <summary>
        /// First() throws if no concrete ISettings type carries a SettingsVersion attribute equal
        /// to the stored version.
        /// </summary>
        private ISettings GetSystemSettings(Type[] assemblyTypes)
        {
            // The stored version of Settings
            var type = assemblyTypes
                .Where(x => typeof(ISettings).IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract && HasMatchingSettingsVersion(x, systemSettingsVersion)).First();

            var json = fileStorage.Read(FileAbout.AppSettings);
            return (ISettings)serializer.Deserialize(json, type);
        }

        /// <summary>
        /// Converters are built with Activator.CreateInstance, so each must have a public
        /// parameterless constructor.
        /// </summary>
        private IEnumerable<ISettingsConverter<ISettings, ISettings>> GetSettingsConverters(Type[] assemblyTypes)
        {
            // Settings converters should be ordered by InputSettingsVersion property
            return assemblyTypes
                .Where(IsSettingsConverterType)
                .Select(t => Activator.CreateInstance(t) as ISettingsConverter<ISettings, ISettings>)
                .Where(t => t.InputSettingsVersion >= systemSettingsVersion)
                .OrderBy(t => t.InputSettingsVersion);
        }

        /// <summary>
        /// Matches a type implementing any closed form of the generic converter interface.
        /// </summary>
        private bool IsSettingsConverterType(Type type)
        {
            return type.GetInterfaces().Any(i =>
                i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISettingsConverter<,>));
        }

        private void SaveConvertedSettings(ISettings convertedSettings)
        {
            // Serializing with the runtime type writes the fields of the concrete settings class
            // rather than only the members ISettings exposes.
            var serializedSettings = serializer.Serialize(convertedSettings, convertedSettings.GetType());
            fileStorage.Write(FileAbout.AppSettings, serializedSettings);
        }

        /// <summary>
        /// Any difference triggers conversion, not only an older stored version.
        /// </summary>
        private bool NeedToConvertSettings() => versionsService[Versionable.Settings] != versionsService.CurrentVersions[Versionable.Settings];

        private bool HasMatchingSettingsVersion(Type type, uint version)
        {
            var settingsVersionAttribute = Attribute.GetCustomAttribute(type, typeof(SettingsVersionAttribute)) as SettingsVersionAttribute;
            // Types without the attribute never match.
            return settingsVersionAttribute != null && settingsVersionAttribute.Version == version;
        }
    }
}
