/*
 * Adds or replaces a batch of session list items in one source's RawSessions map, each keyed by
 * its Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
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
    public class UpdateSessionsAction : SessionsSourceActionBase
    {
        public IEnumerable<SessionListItem> Sessions { get; set; }

        public UpdateSessionsAction(Guid sessionSourceId, IEnumerable<SessionListItem> sessions) : base(sessionSourceId)
        {
            Sessions = sessions;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // Every id is settled by EnsureId before any key is read for the dictionary below.
            foreach (var session in Sessions)
            {
                EnsureId(state, session);
            }
            
            // ToDictionary throws ArgumentException when two items in the batch share an Id, so
            // the map is then left as it was; keys that already exist are overwritten.
            state.RawSessions = state.RawSessions.SetItems(Sessions.ToDictionary(i => i.Id, i => i));
        }
    }
}
