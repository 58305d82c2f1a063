using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Deselects all sessions from the sessions grid (i.e. clears appropriate entries in the state)
	/// </summary>
	public class ClearSessionsSelectionAction : SessionsSourceActionBase
	{
		public ClearSessionsSelectionAction(Guid sessionSourceId) : base(sessionSourceId)
		{
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			// An empty selection leaves the range anchor as it is.
			if (state.SelectedSessionIds.Count > 0)
			{
				state.SelectedSessionIds = state.SelectedSessionIds.Clear();
				state.SessionsRangeSelectionFromId = -1;
			}
		}
	}
}
