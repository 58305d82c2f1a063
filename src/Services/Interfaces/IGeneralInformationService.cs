/*
 * Looks up general information strings by GeneralInformationEntry and reports the operating system
 * platform.
 */
using Fiddler.WebUi.Services.GeneralInformation;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface IGeneralInformationService
    {
        string this[GeneralInformationEntry entry] { get ; }
        OperatingSystemPlatform OperatingSystemPlatform { get; }
    }
}
