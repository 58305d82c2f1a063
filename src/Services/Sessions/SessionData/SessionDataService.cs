using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store;
using Fiddler.WebUi.Store.Actions;
using Fiddler.WebUi.Store.States;
using Microsoft.Extensions.Logging;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    /// <summary>
    /// Holds the sessions of every source in the store: the live source, fed by the live sessions
    /// repository, and one source for each local snapshot, read from its archive. Subscribers get
    /// what exists when they subscribe, then new and updated sessions and snapshots.
    /// </summary>
    public class SessionDataService
    {
        /// <summary>
        /// Id of the live sessions source, which always exists in the state.
        /// </summary>
        public static readonly Guid LiveSessionsSourceId = new Guid("6c1f3a52-8d2e-4b7a-9f0e-3a5d7c1e2b40");

        /// <summary>
        /// The core session flag in which SessionsSourceActionBase.EnsureId records a session's id.
        /// </summary>
        private const string sharedIdCoreSessionKey = "ui-shared-id";

        private readonly FiddlerStore store;
        private readonly SnapshotsRepository snapshotsRepository;
        private readonly ILogger<SessionDataService> logger;

        private readonly object synchronizer = new object();

        private readonly Dictionary<int, SessionDataServiceSubscription> subscriptions
            = new Dictionary<int, SessionDataServiceSubscription>();

        private int nextSubscriptionId = 0;

        /// <summary>
        /// Live sessions are taken from construction on; snapshots only once Initialize has run.
        /// </summary>
        public SessionDataService(FiddlerStore store,
                                  LiveSessionsRepository liveSessionsRepository,
                                  SnapshotsRepository snapshotsRepository,
                                  ILogger<SessionDataService> logger)
        {
            this.store = store;
            this.snapshotsRepository = snapshotsRepository;
            this.logger = logger;

            liveSessionsRepository.Subscribe(OnNewLiveSession, OnLiveSessionUpdate);
        }

        /// <summary>
        /// The sessions of the live source, in display id order.
        /// </summary>
        public IEnumerable<DisplaySession> DisplaySessions =>
            GetSessions(LiveSessionsSourceId).Select(ToDisplaySession).ToArray();

        /// <summary>
        /// Loads every local snapshot as a source of its own. Needs the user's snapshots folder, so
        /// it runs after sign-in and after SnapshotsRepository.Initialize. A snapshot whose archive
        /// cannot be read is logged and left out.
        /// </summary>
        public void Initialize()
        {
            foreach (var snapshot in snapshotsRepository.GetLocalSnapshots())
            {
                try
                {
                    LoadSnapshot(snapshot);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Error while loading the sessions of snapshot {0}.", snapshot.Id);
                }
            }

            store.Dispatch(new SetLocalSnapshotsLoadingStateAction(true));
        }

        /// <summary>
        /// Returns null when the source or the session is unknown.
        /// </summary>
        public SessionListItem GetSessionById(Guid sessionsSourceId, int sessionId)
        {
            return GetSourceState(sessionsSourceId)?.RawSessions.GetValueOrDefault(sessionId);
        }

        /// <summary>
        /// The matching session with the highest display id, or null.
        /// </summary>
        public SessionListItem GetLastSessionBy(Guid sessionsSourceId, Func<SessionListItem, bool> predicate)
        {
            return GetSessions(sessionsSourceId).LastOrDefault(predicate);
        }

        /// <summary>
        /// The matching sessions in display id order; none for an unknown source.
        /// </summary>
        public IEnumerable<SessionListItem> GetSessionsBy(Guid sessionsSourceId, Func<SessionListItem, bool> predicate)
        {
            return GetSessions(sessionsSourceId).Where(predicate).ToArray();
        }

        /// <summary>
        /// Empties the source's sessions; display ids keep counting from where they were.
        /// </summary>
        public void ClearSessions(Guid sessionsSourceId)
        {
            lock (synchronizer)
            {
                store.Dispatch(new ClearAllSessionsAction(sessionsSourceId));
            }
        }

        /// <summary>
        /// Hands the buffered sessions of every source and then the buffered snapshots to the new
        /// subscriber before any later change reaches it.
        /// </summary>
        /// <returns>Subscription ID</returns>
        public Task<int> Subscribe(Action<DisplaySessionsWithSource> onBufferedSessions,
                                   Action<DisplaySessionWithSource> onNewSession,
                                   Action<DisplaySessionWithSource> onSessionUpdate,
                                   Action<IEnumerable<Snapshot>> onBufferedSnapshots,
                                   Action<Snapshot> onNewSnapshot,
                                   Action<Snapshot> onUpdatedSnapshot)
        {
            lock (synchronizer)
            {
                int id = nextSubscriptionId;
                nextSubscriptionId++;

                var subscription = new SessionDataServiceSubscription(id, onBufferedSessions, onNewSession, onSessionUpdate,
                    onBufferedSnapshots, onNewSnapshot, onUpdatedSnapshot);
                subscriptions.Add(id, subscription);

                var sessionSources = store.GetState().SessionSources.Values;
                foreach (var sessionSource in sessionSources)
                {
                    subscription.OnBufferedSessions(ToDisplaySessionsWithSource(sessionSource));
                }

                subscription.OnBufferedSnapshots(sessionSources
                    .Where(sessionSource => sessionSource.SnapshotMetadata != null)
                    .Select(sessionSource => sessionSource.SnapshotMetadata)
                    .ToArray());

                return Task.FromResult(id);
            }
        }

        public Task Unsubscribe(int subscriptionId)
        {
            lock (synchronizer)
            {
                subscriptions.Remove(subscriptionId);
            }

            return Task.CompletedTask;
        }

        private void OnNewLiveSession(Session session)
        {
            lock (synchronizer)
            {
                // The action gives the item its display id.
                var sessionListItem = new SessionListItem { CoreSession = session };
                store.Dispatch(new AddSessionAction(LiveSessionsSourceId, sessionListItem));

                var displaySession = new DisplaySessionWithSource(LiveSessionsSourceId.ToString(), ToDisplaySession(sessionListItem));
                foreach (var subscription in subscriptions.Values.ToArray())
                {
                    subscription.OnNewSession(displaySession);
                }
            }
        }

        /// <summary>
        /// Updates of sessions that are no longer in the live source, such as cleared ones, are
        /// dropped.
        /// </summary>
        private void OnLiveSessionUpdate(Session session)
        {
            lock (synchronizer)
            {
                var sessionListItem = FindLiveSession(session);
                if (sessionListItem == null)
                {
                    return;
                }

                store.Dispatch(new UpdateSessionAction(LiveSessionsSourceId, sessionListItem));

                var displaySession = new DisplaySessionWithSource(LiveSessionsSourceId.ToString(), ToDisplaySession(sessionListItem));
                foreach (var subscription in subscriptions.Values.ToArray())
                {
                    subscription.OnSessionUpdate(displaySession);
                }
            }
        }

        /// <summary>
        /// Finds the live item of a core session through the id that EnsureId recorded in its flags.
        /// </summary>
        private SessionListItem FindLiveSession(Session session)
        {
            if (session.oFlags.ContainsKey(sharedIdCoreSessionKey) &&
                int.TryParse(session.oFlags[sharedIdCoreSessionKey], out var sessionId))
            {
                var sessionListItem = GetSessionById(LiveSessionsSourceId, sessionId);
                if (sessionListItem?.CoreSession == session)
                {
                    return sessionListItem;
                }
            }

            return null;
        }

        private void LoadSnapshot(Snapshot snapshot)
        {
            var sessions = snapshotsRepository.GetSnapshotSessions(snapshot)
                .Select(session => new SessionListItem { CoreSession = session })
                .ToList();

            lock (synchronizer)
            {
                store.Dispatch(new UpdateSessionsSourceAction(snapshot.Id, snapshot, sessions, null, null, null));

                var sessionSource = GetSourceState(snapshot.Id);
                foreach (var subscription in subscriptions.Values.ToArray())
                {
                    subscription.OnNewSnapshot(sessionSource.SnapshotMetadata);
                    subscription.OnBufferedSessions(ToDisplaySessionsWithSource(sessionSource));
                }
            }
        }

        private SessionsSourceState GetSourceState(Guid sessionsSourceId)
        {
            return store.GetState().SessionSources.GetValueOrDefault(sessionsSourceId);
        }

        private IEnumerable<SessionListItem> GetSessions(Guid sessionsSourceId)
        {
            var sessionSource = GetSourceState(sessionsSourceId);
            if (sessionSource == null)
            {
                return Enumerable.Empty<SessionListItem>();
            }

            return sessionSource.RawSessions.Values.OrderBy(session => session.Id);
        }

        private static DisplaySessionsWithSource ToDisplaySessionsWithSource(SessionsSourceState sessionSource)
        {
            return new DisplaySessionsWithSource(sessionSource.Id.ToString(),
                sessionSource.RawSessions.Values.OrderBy(session => session.Id).Select(ToDisplaySession).ToArray());
        }

        /// <summary>
        /// No filters are applied here, so every session counts as passing them.
        /// </summary>
        private static DisplaySession ToDisplaySession(SessionListItem sessionListItem)
        {
            return new DisplaySession(sessionListItem.Id, sessionListItem.CoreSession, true);
        }
    }
}
