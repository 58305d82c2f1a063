using System;

namespace Fiddler.WebUi.SettingsConversion
{
    /// <summary>
    /// Tells which version of the settings file a settings class reads and writes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class SettingsVersionAttribute : Attribute
    {
        public SettingsVersionAttribute(uint version)
        {
            Version = version;
        }

        public uint Version { get; }
    }
}
