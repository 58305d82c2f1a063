/*
 * Extends the grid selection from the stored anchor session to ToSessionId. Every processed
 * session between the two is selected, in the order ProcessedSessions.Keys enumerates them.
 */
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Selects range of sessions from the sessions grid (i.e. selects appropriate entries in the state)
	/// </summary>
	public class SetSessionsRangeSelectionAction : SessionsSourceActionBase
	{
		public int ToSessionId { get; set; }
		
		public SetSessionsRangeSelectionAction(Guid sessionSourceId, int toSessionId) : base(sessionSourceId)
		{
			ToSessionId = toSessionId;
		}

		public override void UpdateSessionsSourceState(SessionsSourceState state)
		{
			if (!state.ProcessedSessions.Any()) return;

			// With no anchor yet, the first processed session becomes the anchor, so the range
			// starts at the top.
			if (state.SessionsRangeSelectionFromId == -1)
			{
				state.SessionsRangeSelectionFromId = state.ProcessedSessions.Keys.First();
			}

			var sessionIds = state.ProcessedSessions.Keys.ToArray();
			var fromIndex = Array.IndexOf(sessionIds, state.SessionsRangeSelectionFromId);
			var toIndex = Array.IndexOf(sessionIds, ToSessionId);

			// If either id is missing from the processed sessions, the selection is left
			// unchanged. Example: keys [3,5,8,9], anchor 9 and target 5 give indexes 3 and 1, so
			// ids 5, 8 and 9 are selected.
			if(fromIndex > -1 && toIndex > -1)
			{
				var start = Math.Min(fromIndex, toIndex);
				var end = Math.Max(fromIndex, toIndex);

				var count = end - start + 1;
				var newSelectedIds = new int[count];

				Array.Copy(sessionIds, start, newSelectedIds, 0, count);
				state.SelectedSessionIds = ImmutableHashSet.Create(newSelectedIds);
			}
		}
	}
}
