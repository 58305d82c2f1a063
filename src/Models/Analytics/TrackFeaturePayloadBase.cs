/*
 * Category and action fields shared by the feature-tracking payload types.
 */
namespace Fiddler.WebUi.Models.Analytics
{
    public abstract class TrackFeaturePayloadBase
    {
        public string category;
        public string action;
    }
}
