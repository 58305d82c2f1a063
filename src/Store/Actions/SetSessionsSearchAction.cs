/*
 * Sets the search of a session source; the value is kept in a private read-only field, so it
 * cannot be changed after the action is built.
 */
using System;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetSessionsSearchAction : SessionsSourceActionBase
    {
        private readonly Search search;
        
        public SetSessionsSearchAction(Guid sessionsSourceId, Search search) 
            : base(sessionsSourceId)
        {
            this.search = search;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.Search = search;
        }
    }
}
