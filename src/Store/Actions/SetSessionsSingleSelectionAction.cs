using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Selects a single sessions from the sessions grid (i.e. selects only single entry in the state)
	/// </summary>
	public class SetSessionsSingleSelectionAction : SessionsSourceActionBase
	{
		public int SessionId { get; set; }
		
		public SetSessionsSingleSelectionAction(Guid sessionSourceId, int sessionId) : base(sessionSourceId)
		{
			SessionId = sessionId;
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			// Skips the update when this id is already the only selection, which also leaves the
			// anchor unchanged.
			if (state.SelectedSessionIds.Count == 1 && state.SelectedSessionIds.Contains(SessionId)) return;

			state.SelectedSessionIds = ImmutableHashSet.Create<int>(SessionId);
			// The clicked session becomes the anchor for later range selection.
			state.SessionsRangeSelectionFromId = SessionId;
		}
	}
}
