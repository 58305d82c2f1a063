using System;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    /// <summary>
    /// Subscription number, new session update method and session update method 
    /// taken from the LiveSessionsRepository class.
    /// </summary>
    internal class LiveSessionsRepositorySubscription
    {
        /// <summary>
        /// The callbacks are stored as given, with no null check; a null one would throw when it is
        /// invoked.
        /// </summary>
        public LiveSessionsRepositorySubscription(int id, Action<Session> onNewSession, Action<Session> onSessionUpdate)
        {
            Id = id;
            OnNewSession = onNewSession;
            OnSessionUpdate = onSessionUpdate;
        }

        public int Id { get; }

        public Action<Session> OnNewSession { get; }

        public Action<Session> OnSessionUpdate { get; }
    }
}
