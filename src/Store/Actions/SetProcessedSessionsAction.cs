/*
 * Replaces a source's processed sessions with the given list, keyed by each item's Id, and marks
 * data processing as started.
 */
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Sets the sessions for session source
	/// </summary>
	public class SetProcessedSessionsAction : SessionsSourceActionBase
	{
		public IEnumerable<SessionListItem> Sessions { get; set; }

		public SetProcessedSessionsAction(Guid sessionSourceId, IEnumerable<SessionListItem> sessions): base(sessionSourceId)
		{
			Sessions = sessions;
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			// ToDictionary throws if two items share an Id, so each session needs a distinct Id
			// before this runs.
			state.ProcessedSessions = Sessions.ToDictionary(s => s.Id, s => s);
			state.DataProcessingStarted = true;
		}
	}
}
