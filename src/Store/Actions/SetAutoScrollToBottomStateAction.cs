/*
 * Sets the auto-scroll-to-bottom flag of one session source.
 */
using System;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetAutoScrollToBottomStateAction : SessionsSourceActionBase
    {
        public bool AutoScrollToBottom { get; set; }

        public SetAutoScrollToBottomStateAction(Guid sessionSourceId, bool autoScrollToBottom) : base(sessionSourceId)
        {
            AutoScrollToBottom = autoScrollToBottom;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            // The value is written only when it differs, so sending the same value again leaves
            // the state untouched.
            if (state.AutoScrollToBottom != AutoScrollToBottom)
            {
                state.AutoScrollToBottom = AutoScrollToBottom;
            }
        }
    }
}
