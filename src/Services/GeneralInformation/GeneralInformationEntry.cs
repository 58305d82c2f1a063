/*
 * Keys for the string values that IGeneralInformationService returns from its indexer.
 */
namespace Fiddler.WebUi.Services.GeneralInformation
{
    public enum GeneralInformationEntry
    {
        ProductVersion,
        GoogleAnalyticsTrackingId,
        InformalProductName,
        DefaultSessionsStorageFormat,
        DefaultSessionsStorageFormatExtension,
    }
}
