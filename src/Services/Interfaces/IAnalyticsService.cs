using System;

namespace Fiddler.WebUi.Services.Interfaces
{
    /// <summary>
    /// The analytics service interface.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Raised when the analytics are initialized and started
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Initialize the analytics service.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts the analytics service.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the analytics service.
        /// </summary>
        void Stop();

        /// <summary>
        /// Tracks a feature, associated with <paramref name="category"/>,
        /// <paramref name="action"/> and additional data provided by <paramref name="label"/>.
        /// </summary>
        /// <param name="category">The feature category</param>
        /// <param name="action">The feature action</param>
        /// <param name="label">The feature additional data</param>
        void TrackFeature(string category, string action, string label = null);

        /// <summary>
        /// Tracks a feature, associated with <paramref name="category"/>,
        /// <paramref name="action"/> and additional data provided by <paramref name="value"/>.
        /// </summary>
        /// <param name="category">The feature category</param>
        /// <param name="action">The feature action</param>
        /// <param name="value">The feature additional data</param>
        void TrackFeatureValue(string category, string action, long value);

        /// <summary>
        /// Tracks an exception
        /// </summary>
        /// <param name="exception">The exception</param>
        void TrackException(Exception exception);
    }
}
