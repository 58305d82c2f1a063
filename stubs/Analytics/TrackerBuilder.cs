// Stand-in for the outside usage-tracking library: builds a tracker that sends nothing over the network
// and writes each event to standard output instead.

using System;
using System.Net;
using Analytics.Interfaces;

namespace Analytics
{
    public class TrackerBuilder
    {
        /// <summary>
        /// A new builder each time.
        /// </summary>
        public static TrackerBuilder Instance => new TrackerBuilder();

        /// <summary>
        /// Accepts the remote service's settings; this stand-in keeps none of them, as it sends nothing.
        /// </summary>
        public TrackerBuilder AddGoogleAnalytics(string trackingId, string applicationName, string applicationVersion,
            double samplingRate, IWebProxy proxy)
        {
            return this;
        }

        public ICompositeTracker Build()
        {
            return new ConsoleTracker();
        }

        /// <summary>
        /// Writes one line per event, "Analytics: category action [label or value]", while started.
        /// </summary>
        private class ConsoleTracker : ICompositeTracker
        {
            private readonly object syncRoot = new object();
            private bool started;

            public void Start(bool isNewSession)
            {
                lock (syncRoot)
                {
                    started = true;
                }
            }

            public void Stop()
            {
                lock (syncRoot)
                {
                    started = false;
                }
            }

            public void TrackFeature(string category, string action, string label = null)
            {
                Write(label == null ? $"{category} {action}" : $"{category} {action} {label}");
            }

            public void TrackFeatureValue(string category, string action, long value)
            {
                Write($"{category} {action} {value}");
            }

            public void TrackException(Exception exception)
            {
                Write($"Exception {exception?.GetType().Name}: {exception?.Message}");
            }

            private void Write(string text)
            {
                lock (syncRoot)
                {
                    if (started)
                    {
                        Console.Out.WriteLine("Analytics: " + text.Replace('\r', ' ').Replace('\n', ' '));
                    }
                }
            }
        }
    }
}
