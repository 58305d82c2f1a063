/*
 * Replaces one source's selection with the given ids and sets the range-selection anchor. The
 * anchor is the passed value if there is one, else the first given id, else -1 for none.
 */
using Fiddler.WebUi.Store.States;
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Fiddler.WebUi.Store.Actions
{
    /// <summary>
    /// Sets the sessions grid sessions selection (i.e. sets appropriate entries in the state)
    /// </summary>
    public class SetSessionsSelectionAction : SessionsSourceActionBase
    {
        public int[] SessionIds { get; set; }
        public int? SessionsRangeSelectionFromId { get; set; }

        public SetSessionsSelectionAction(Guid sessionSourceId, int[] sessionIds, int? sessionsRangeSelectionFromId = null) : base(sessionSourceId)
        {
            SessionIds = sessionIds;
            SessionsRangeSelectionFromId = sessionsRangeSelectionFromId;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // SequenceEqual compares in enumeration order, so the same ids enumerated in another
            // order than the hash set count as a change, and the set is rebuilt.
            if (state.SelectedSessionIds.SequenceEqual(SessionIds)) return; // no change

            // ImmutableHashSet.Create drops duplicate ids, e.g. [4,4,7] becomes {4,7}.
            state.SelectedSessionIds = ImmutableHashSet.Create(SessionIds);

            if (SessionsRangeSelectionFromId.HasValue)
            {
                state.SessionsRangeSelectionFromId = SessionsRangeSelectionFromId.Value;
            }
            else if (SessionIds.Any())
            {
                state.SessionsRangeSelectionFromId = SessionIds.First();
            }
            else
            {
                state.SessionsRangeSelectionFromId = -1;
            }
        }
    }
}
