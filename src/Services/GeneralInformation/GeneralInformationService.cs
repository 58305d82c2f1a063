/*
 * Answers fixed questions about this assembly, the default session file format and the operating
 * system, working out each answer at the moment it is asked.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Fiddler.WebUi.Services.Interfaces;

namespace Fiddler.WebUi.Services.GeneralInformation
{
    /// <summary>
    /// Fixed facts about this program and the machine it runs on.
    /// </summary>
    internal class GeneralInformationService : IGeneralInformationService
    {
        public string this[GeneralInformationEntry entry]
        {
            get
            {
                switch (entry)
                {
                    case GeneralInformationEntry.ProductVersion:
                        // Read from the assembly that holds this code, each time this entry is
                        // asked for.
                        return Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    case GeneralInformationEntry.InformalProductName:
                        return Assembly.GetExecutingAssembly().GetName().Name;
                    case GeneralInformationEntry.DefaultSessionsStorageFormat:
                        // SessionsExporter compares format names to this value exactly, so the
                        // lower-case "saz" would not count as the default format.
                        return "SAZ";
                    case GeneralInformationEntry.DefaultSessionsStorageFormatExtension:
                        return "saz";
                    // Any entry without a case of its own gets an empty string rather than an
                    // error.
                    default:
                        // No tracking id is configured for this build.
                        return string.Empty;
                }
            }
        }

        public OperatingSystemPlatform OperatingSystemPlatform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    return OperatingSystemPlatform.Windows;
                }
                // Anything that is neither Windows nor macOS is reported as Linux.
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? OperatingSystemPlatform.MacOS : OperatingSystemPlatform.Linux;
            }
        }
    }
}
