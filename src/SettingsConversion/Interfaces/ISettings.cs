namespace Fiddler.WebUi.SettingsConversion.Interfaces
{
    /// <summary>
    /// Marks a class that holds one version of the settings layout; the version is given by its
    /// SettingsVersionAttribute.
    /// </summary>
    public interface ISettings
    {
    }
}
