/*
 * Feature-tracking payload that adds a numeric long value to category and action.
 */
namespace Fiddler.WebUi.Models.Analytics
{
    public class TrackFeatureValuePayload : TrackFeaturePayloadBase
    {
        public long value;
    }
}
