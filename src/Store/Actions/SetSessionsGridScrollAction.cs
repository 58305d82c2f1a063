/*
 * Saves the scroll state of the sessions grid on a session source and overwrites whatever was
 * stored there before.
 */
using System;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetSessionsGridScrollAction : SessionsSourceActionBase
    {
        public ScrollState ScrollState { get; set; }
        
        public SetSessionsGridScrollAction(Guid sessionSourceId, ScrollState scrollState) : base(sessionSourceId)
        {
            ScrollState = scrollState;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.ScrollState = ScrollState;
        }
    }
}
