using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Base class for all actions that operate on the specific session source's state
	/// </summary>
	public abstract class SessionsSourceActionBase : IFiddlerAction
	{
		/// <summary>
		/// Core USID value used as an alternative id for sessions.
		/// </summary>
		private const string sharedIdCoreSessionKey = "ui-shared-id";

		/// <summary>
		/// Method to ensure that the state of session source is updated, based on the given parameters.
		/// </summary>
		/// <param name="state">Current session source state</param>
		public abstract void UpdateSessionsSourceState(SessionsSourceState state);

		/// <summary>
		/// Id of the session source that is currently updated
		/// </summary>
		public Guid SessionSourceId { get; set; }

		public SessionsSourceActionBase(Guid sessionSourceId)
		{
			SessionSourceId = sessionSourceId;
		}

		/// <summary>
		/// Actions for an unknown source id do nothing. The update runs on a shallow copy, so the
		/// old state object is never changed. Collections inside the copy are shared, so they must
		/// be replaced, not mutated.
		/// </summary>
		public void UpdateState(FiddlerState state)
		{
			var sessionSource = state.SessionSources.GetValueOrDefault(SessionSourceId);
			if (sessionSource != null)
			{
                var sessionSourceCopy = sessionSource.ShallowCopy();
                this.UpdateSessionsSourceState(sessionSourceCopy);

                // Writes back under the source's own id, which equals SessionSourceId because it
                // was found by that key.
                state.SessionSources = state.SessionSources.SetItem(sessionSource.Id, sessionSourceCopy);
			}
		}

		/// <summary>
		/// Gives a session a positive display id and records it in the core session flags, so
		/// reloading the same session keeps its id.
		/// </summary>
		public static void EnsureId(SessionsSourceState state, SessionListItem session)
		{
			if (session == null) return; // nothing to do

			int id = 0;
			// An id already set wins; zero or negative means unassigned.
			if (session.Id > 0)
            {
				id = session.Id;
			}
			else if (session.CoreSession?.oFlags.ContainsKey(sharedIdCoreSessionKey) == true)
			{
				// We reached this place  if we loaded the session again after remapping it.
				id = int.Parse(session.CoreSession.oFlags[sharedIdCoreSessionKey]);
			}
			else
			{
				// Assign new session id
				id = state.NextDisplayId;
				// With NextDisplayId starting at 1, the first three new sessions get 1, 2, 3 and
				// the counter ends at 4.
				state.NextDisplayId += 1;
			}

			session.Id = id;
			if (session.CoreSession != null)
			{
				session.CoreSession.oFlags[sharedIdCoreSessionKey] = id.ToString();
			}
		}
	}
}
