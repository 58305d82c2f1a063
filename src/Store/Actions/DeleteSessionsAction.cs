/*
 * Removes a batch of sessions by id from one source's RawSessions map and replaces the map once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store.States;
using Kendo.Mvc.UI;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Store.Actions
{
    public class DeleteSessionsAction : SessionsSourceActionBase
    {
        public IEnumerable<int> SessionIds { get; set; }

        public DeleteSessionsAction(Guid sessionSourceId, IEnumerable<int> sessionIds) : base(sessionSourceId)
        {
            SessionIds = sessionIds;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // RemoveRange skips ids that are not present, so duplicate or stale ids in the list do
            // no harm, and an empty list leaves the map unchanged.
            state.RawSessions = state.RawSessions.RemoveRange(SessionIds);
        }
    }
}
