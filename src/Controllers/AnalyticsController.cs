using Fiddler.WebUi.Models.Analytics;
using Fiddler.WebUi.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Controllers
{
    /// <summary>
    /// Exposes the browser interface's feature-usage events to the analytics service; the actions
    /// return nothing, so the browser gets no indication of whether anything was recorded.
    /// </summary>
    public class AnalyticsController : ApiBaseController
    {
        private readonly IAnalyticsService analytics;

        public AnalyticsController(IAnalyticsService analytics)
        {
            this.analytics = analytics;
        }

        /// <summary>
        /// Track feature action and record it in the analytics, if the user has allowed the usage tracking.
        /// </summary>
        /// <param name="payload">The tracked feature data</param>
        [HttpPost("TrackFeature")]
        public void TrackFeature([FromBody]TrackFeaturePayload payload)
        {
            // The label is passed as sent, so a payload without one forwards null, matching the
            // optional label of the service call.
            analytics.TrackFeature(payload.category, payload.action, payload.label);
        }

        /// <summary>
        /// Track feature with custom integer value and record it in the analytics, if the user has allowed the usage tracking.
        /// </summary>
        /// <param name="payload">The tracked feature data</param>
        [HttpPost("TrackFeatureValue")]
        public void TrackFeatureValue([FromBody]TrackFeatureValuePayload payload)
        {
            // The value is forwarded as received; any limits on its range are left to the
            // analytics service.
            analytics.TrackFeatureValue(payload.category, payload.action, payload.value);
        }
    }
}
