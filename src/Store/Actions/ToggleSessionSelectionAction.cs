using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Toggles the selection of the session in the sessions grid (i.e. flips the selection state for appropriate entry in the state)
	/// </summary>
	public class ToggleSessionSelectionAction : SessionsSourceActionBase
	{
		public int SessionId { get; set; }

		public ToggleSessionSelectionAction(Guid sessionSourceId, int sessionId) : base(sessionSourceId)
		{
			SessionId = sessionId;
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			if (state.SelectedSessionIds.Contains(SessionId))
			{
				state.SelectedSessionIds = state.SelectedSessionIds.Remove(SessionId);
			}
			else
			{
				state.SelectedSessionIds = state.SelectedSessionIds.Add(SessionId);
			}

			// The anchor moves to the toggled session even when it was deselected, so the next
			// range starts from it.
			state.SessionsRangeSelectionFromId = SessionId;
		}
	}
}
