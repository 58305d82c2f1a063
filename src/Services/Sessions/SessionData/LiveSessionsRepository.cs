using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Fiddler;

namespace Fiddler.WebUi.Services.Sessions.SessionData
{
    /// <summary>
    /// A repository for Fiddler sessions that allows subscribing to new sessions created and updates on
    /// existing sessions. It filters out sessions that are internally created during WebUi/WebApi communication.
    /// </summary>
    public class LiveSessionsRepository
    {
        public LiveSessionsRepository(IServer server)
        {
            // Read once at construction; addresses bound after this are not used for filtering.
            serverAddresses = server.Features.Get<IServerAddressesFeature>().Addresses;

            // These are static events, so every instance stays subscribed for the life of the
            // process.
            Session.SessionCreated += (sender, session) => { AddSession(session); };
            Session.SessionFieldChanged += (sender, session) => { UpdateSession(session); };
        }

        /// <summary>
        /// Subscribes to new or updated sessions
        /// </summary>
        /// <param name="onNewSession">Action to be invoked when a new session is created. May reference an internal WebUi/WebApi communication session.</param>
        /// <param name="onSessionUpdate">Action to be invoked when an existing session is updated. May reference an internal WebUi/WebApi communication session.</param>
        /// <returns>Subscription ID</returns>
        internal int Subscribe(Action<Session> onNewSession, Action<Session> onSessionUpdate)
        {
            lock (synchronizer)
            {
                int id = nextSubscriptionId;
                nextSubscriptionId++;

                LiveSessionsRepositorySubscription subscription = new LiveSessionsRepositorySubscription(id, onNewSession, onSessionUpdate);
                subscriptions.Add(id, subscription);

                return id;
            }
        }
        
        /// <summary>
        /// Unsubscribes from new or updated sessions
        /// </summary>
        /// <param name="subscriptionId"></param>
        internal void Unsubscribe(int subscriptionId)
        {
            lock (synchronizer)
            {
                subscriptions.Remove(subscriptionId);
            }
        }

        /// <summary>
        /// Processes a new session
        /// </summary>
        private void AddSession(Session session)
        {
            lock (synchronizer)
            {
                // Attached to every session, including internal ones, so state changes reach
                // UpdateSession, which then drops internal sessions.
                session.OnStateChanged += (oldState, newState) => { UpdateSession(session); };

                // If the session has valid id and url we can process it
                if (HasSufficientData(session))
                {
                    ProcessNewSession(session);
                }
                else
                {
                    // Otherwise add as a session that has insufficient data (possibly a session that has just been created, but URL and id are not set yet
                    sessionsWithInsufficientData.Add(session);
                }
            }
        }

        /// <summary>
        /// Processes an session update
        /// </summary>
        private void UpdateSession(Session session)
        {
            lock (synchronizer)
            {
                // Internal sessions are recorded only after they are classified, so updates that
                // arrive before that are still passed through.
                if (internalCommunicationSessions.Contains(session))
                {
                    // A completed internal session gets no more updates worth tracking, so it leaves the set.
                    if (IsSessionCompleted(session))
                    {
                        internalCommunicationSessions.Remove(session);
                    }
                    // If the session is internal one, just return. Safety measure, should not be written into the same session twice.
                    return;
                }

                // If the session is in the list for sessions with insufficient data
                if (sessionsWithInsufficientData.Contains(session))
                {
                    // Check if it has valid id now
                    if (HasSufficientData(session))
                    {
                        // Process as a new session
                        ProcessNewSession(session);
                        // Remove from list of incompleted sessions
                        sessionsWithInsufficientData.Remove(session);
                    }
                    // If the session is not available in the incompleted sessions list, it's a normal session that has just
                    // updated its data.
                }
                else
                {
                    // Invoke OnUpdate registered in the subscriptions list.
                    foreach (LiveSessionsRepositorySubscription subscription in subscriptions.Values)
                    {
                        subscription.OnSessionUpdate(session);
                    }
                }
            }
        }
        
        /// <summary>
        /// Processes a new session
        /// </summary>
        private void ProcessNewSession(Session session)
        {
            // Internal sessions are matched by URL prefix against the server's own addresses.
            if (IsInternalCommunicationSession(session))
            {
                internalCommunicationSessions.Add(session);
                // Do not invoke any subscription method if the session is internal communication one.
                return;
            }
            // Invoke OnNewSession registered in the subscriptions list.
            foreach (LiveSessionsRepositorySubscription subscription in subscriptions.Values)
            {
                subscription.OnNewSession(session);
            }
        }

        private bool IsSessionCompleted(Session session)
        {
            return session.state == SessionStates.Done || session.state == SessionStates.Aborted;
        }

        /// <summary>
        /// Requires a non-zero id and a URL that is not blank.
        /// </summary>
        private bool HasSufficientData(Session session)
        {
            return session.id != default && !string.IsNullOrWhiteSpace(session.fullUrl);
        }

        private bool IsInternalCommunicationSession(Session session)
        {
            return serverAddresses.Any(address => session.fullUrl.StartsWith(address));
        }

        private readonly object synchronizer = new object();

        // Server addresses are used for filtering internal communication sessions
        private readonly ICollection<string> serverAddresses;

        // Sessions without valid id or url are added in this list after being intercepted. They could later complete and
        // be decently processed.
        private readonly HashSet<Session> sessionsWithInsufficientData = new HashSet<Session>();

        /// <summary>
        /// Sessions judged internal are kept here until they complete, so their updates are ignored.
        /// </summary>
        private readonly HashSet<Session> internalCommunicationSessions = new HashSet<Session>();

        private readonly Dictionary<int, LiveSessionsRepositorySubscription> subscriptions
            = new Dictionary<int, LiveSessionsRepositorySubscription>();

        /// <summary>
        /// Incremented without overflow checks.
        /// </summary>
        private int nextSubscriptionId = 0;
    }
}
