/*
 * Holds one subscriber's id and six callbacks: buffered, new and updated sessions, and buffered,
 * new and updated snapshots. Every value is set in the constructor and read-only afterwards.
 * Session callbacks receive objects that carry the source id as a string, while snapshot callbacks
 * receive bare snapshots or a sequence of them. The middleware above supplies one lambda for each
 * callback through Subscribe and later passes the returned int id to Unsubscribe.
 */
using System;
using System.Collections.Generic;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    internal class SessionDataServiceSubscription
    {
        public SessionDataServiceSubscription(int id,
                                              Action<DisplaySessionsWithSource> onBufferedSessions,
                                              Action<DisplaySessionWithSource> onNewSession,
                                              Action<DisplaySessionWithSource> onSessionUpdate,
                                              Action<IEnumerable<Snapshot>> onBufferedSnapshots,
                                              Action<Snapshot> onNewSnapshot,
                                              Action<Snapshot> onUpdatedSnapshot)
        {
            Id = id;
            OnBufferedSessions = onBufferedSessions;
            OnNewSession = onNewSession;
            OnSessionUpdate = onSessionUpdate;
            OnBufferedSnapshots = onBufferedSnapshots;
            OnNewSnapshot = onNewSnapshot;
            OnUpdatedSnapshot = onUpdatedSnapshot;
        }

        public int Id { get; }
        public Action<DisplaySessionsWithSource> OnBufferedSessions { get; }
        public Action<DisplaySessionWithSource> OnNewSession { get; }
        public Action<DisplaySessionWithSource> OnSessionUpdate { get; }
        public Action<IEnumerable<Snapshot>> OnBufferedSnapshots { get; }
        public Action<Snapshot> OnNewSnapshot { get; }
        public Action<Snapshot> OnUpdatedSnapshot { get; }
    }
}
