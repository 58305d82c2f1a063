namespace Fiddler.WebUi.Services.Interfaces
{
    /// <summary>
    /// The feature tracking service.
    /// </summary>
    public interface IFeatureTrackingService
    {
        /// <summary>
        /// Initialize the feature tracking service.
        /// </summary>
        void Initialize();
    }
}
