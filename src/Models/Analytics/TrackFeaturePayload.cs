/*
 * Feature-tracking payload that adds an optional text label to category and action.
 */
namespace Fiddler.WebUi.Models.Analytics
{
    public class TrackFeaturePayload : TrackFeaturePayloadBase
    {
        public string label;
    }
}
