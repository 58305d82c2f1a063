// Stand-in for the outside usage-tracking library: the tracker interface the program talks to.

using System;

namespace Analytics.Interfaces
{
    /// <summary>
    /// Tracks events while started; events tracked while stopped are dropped.
    /// </summary>
    public interface ICompositeTracker
    {
        void Start(bool isNewSession);

        void Stop();

        void TrackFeature(string category, string action, string label = null);

        void TrackFeatureValue(string category, string action, long value);

        void TrackException(Exception exception);
    }
}
