/*
 * Stores one session list item in a source's RawSessions map under its Id, adding it when new and
 * replacing it when present; the body is the same as AddSessionAction's.
 */
using System;
using System.Collections.Immutable;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;
using Kendo.Mvc.UI;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;

namespace Fiddler.WebUi.Store.Actions
{
    public class UpdateSessionAction : SessionsSourceActionBase
    {
        public SessionListItem Session { get; set; }

        public UpdateSessionAction(Guid sessionSourceId, SessionListItem session) : base(sessionSourceId)
        {
            Session = session;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // EnsureId runs before Id is read, so the key reflects anything it sets.
            EnsureId(state, Session);
            state.RawSessions = state.RawSessions.SetItem(Session.Id, Session);
        }
    }
}
