using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Selects all sessions from the sessions grid (i.e. selects all appropriate entries in the state)
	/// </summary>
	public class SelectAllSessionsAction : SessionsSourceActionBase
	{
		public SelectAllSessionsAction(Guid sessionSourceId) : base(sessionSourceId)
		{
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			// Selects every processed session, not only the ones visible in the grid, and resets
			// the range anchor to -1.
			state.SelectedSessionIds = state.ProcessedSessions.Keys.ToImmutableHashSet();
			state.SessionsRangeSelectionFromId = -1;
		}
	}
}
