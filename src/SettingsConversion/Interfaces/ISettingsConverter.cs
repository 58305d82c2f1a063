namespace Fiddler.WebUi.SettingsConversion.Interfaces
{
    /// <summary>
    /// Converts settings of one version into the next. Both type parameters are covariant, so every
    /// converter can be used as ISettingsConverter&lt;ISettings, ISettings&gt;; for the same
    /// reason Convert takes the input as ISettings.
    /// </summary>
    public interface ISettingsConverter<out TInput, out TOutput>
        where TInput : ISettings
        where TOutput : ISettings
    {
        uint InputSettingsVersion { get; }

        uint OutputSettingsVersion { get; }

        TOutput Convert(ISettings settings);
    }
}
