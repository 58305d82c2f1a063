/*
 * Replaces the advanced filters of a session source with the given object by reference; a null
 * argument is stored as null and is not ignored.
 */
using System;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Store.States;


namespace Fiddler.WebUi.Store.Actions
{
    public class SetSessionsAdvancedFiltersAction : SessionsSourceActionBase
    {
        public AdvancedFilters AdvancedFilters { get; set; }
        
        public SetSessionsAdvancedFiltersAction(Guid sessionSourceId, AdvancedFilters advancedFilters) : base(sessionSourceId)
        {
            AdvancedFilters = advancedFilters;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.AdvancedFilters = AdvancedFilters;
        }
    }
}
