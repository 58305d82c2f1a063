/*
 * Stores the grid's Kendo DataSourceRequest, which holds its paging, sorting and filtering
 * settings, on a session source and replaces the earlier request object by reference.
 */
using System;
using Fiddler.WebUi.Store.States;
using Kendo.Mvc.UI;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetSessionsGridDataProcessingStateAction : SessionsSourceActionBase
    {
        public DataSourceRequest DataProcessingState { get; set; }

        public SetSessionsGridDataProcessingStateAction(Guid sessionSourceId, DataSourceRequest dataProcessingState) : base(sessionSourceId)
        {
            DataProcessingState = dataProcessingState;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.GridDataProcessingState = DataProcessingState;
        }
    }
}
