/*
 * Operating system values exposed by IGeneralInformationService.OperatingSystemPlatform.
 */
namespace Fiddler.WebUi.Services.GeneralInformation
{
    public enum OperatingSystemPlatform
    {
        Windows,
        Linux,
        MacOS,
    }
}
