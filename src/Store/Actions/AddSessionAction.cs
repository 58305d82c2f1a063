/*
 * Puts one session list item into a session source's RawSessions map under the item's Id,
 * replacing any entry already stored under that key.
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
using Microsoft.Net.Http.Headers;

namespace Fiddler.WebUi.Store.Actions
{
    public class AddSessionAction : SessionsSourceActionBase
    {
        public SessionListItem Session { get; set; }

        public AddSessionAction(Guid sessionSourceId, SessionListItem session) : base(sessionSourceId)
        {
            Session = session;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // EnsureId runs first, so anything it sets on the item is in place before Id is read
            // as the dictionary key.
            EnsureId(state, Session);
            state.RawSessions = state.RawSessions.SetItem(Session.Id, Session);
        }
    }
}
