/*
 * Empties the RawSessions map of the one session source whose id is passed to the base action, and
 * leaves every other field of that source's state as it was.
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
    public class ClearAllSessionsAction : SessionsSourceActionBase
    {
        public ClearAllSessionsAction(Guid sessionSourceId) : base(sessionSourceId)
        {
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.RawSessions = state.RawSessions.Clear();
        }
    }
}
