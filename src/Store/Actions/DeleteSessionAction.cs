/*
 * Removes the session with the given id from one source's RawSessions map.
 */
using System;
using System.Collections.Immutable;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Store.States;
using Kendo.Mvc.UI;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fiddler.WebUi.Store.Actions
{
    public class DeleteSessionAction : SessionsSourceActionBase
    {
        public int SessionId { get; set; }

        public DeleteSessionAction(Guid sessionSourceId, int sessionId) : base(sessionSourceId)
        {
            SessionId = sessionId;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // ImmutableDictionary.Remove returns the map unchanged when the id is absent, so
            // deleting an unknown or already deleted session is not an error.
            state.RawSessions = state.RawSessions.Remove(SessionId);
        }
    }
}
