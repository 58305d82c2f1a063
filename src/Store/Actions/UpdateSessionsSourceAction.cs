/*
 * Builds or rebuilds the whole state of one session source: snapshot metadata, session map, next
 * display id, grid sorts and filters, and advanced filters. An existing state for the id is
 * reused, otherwise a new one is created, and the result is written back into SessionSources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Fiddler.WebUi.Store.States;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Snapshot = Fiddler.WebUi.Services.Sessions.SessionData.Snapshot;

namespace Fiddler.WebUi.Store.Actions
{
    public class UpdateSessionsSourceAction : IFiddlerAction
    {
        public Guid SessionSourceId { get; set; }
        public IEnumerable<SessionListItem> Sessions { get; set; }
        public Snapshot SnapshotMetadata { get; set; }
        public IList<IFilterDescriptor> GridFilters { get; set; }
        public AdvancedFilters AdvancedFilters { get; set; }
        public IList<SortDescriptor> Sorting { get; set; }

        public UpdateSessionsSourceAction(Guid sessionSourceId, Snapshot metadata, IEnumerable<SessionListItem> sessions,
            IList<IFilterDescriptor> gridFilters, AdvancedFilters advancedFilters, IList<SortDescriptor> sorting)
        {
            SessionSourceId = sessionSourceId;
            Sessions = sessions;
            SnapshotMetadata = metadata;
            // Null filter, advanced filter and sort arguments become empty objects, so UpdateState
            // can read them without null checks.
            GridFilters = gridFilters ?? new List<IFilterDescriptor>();
            AdvancedFilters = advancedFilters ?? new AdvancedFilters();
            Sorting = sorting ?? new List<SortDescriptor>();
        }

        public void UpdateState(FiddlerState state)
        {
            var snapshotSourceState = state.SessionSources.GetValueOrDefault(SessionSourceId)
                                      ?? new SessionsSourceState(SessionSourceId);

            // This is computed from the incoming ids before EnsureId runs: ids 3 and 7 give 8, an
            // empty list gives 1, and ids that are all negative are clamped to 0 and give 1.
            snapshotSourceState.NextDisplayId = Sessions.Any() ? Math.Max(0, Sessions.Max(s => s.Id)) + 1 : 1;

            snapshotSourceState.SnapshotMetadata = SnapshotMetadata?.ShallowCopy();
            // Select is lazy, so EnsureId runs for each item only when ToDictionary enumerates it
            // below.
            Sessions = Sessions.Select(s =>
            {
                SessionsSourceActionBase.EnsureId(snapshotSourceState, s);
                return s;
            });
            
            // The existing map is replaced, not merged; duplicate ids make ToDictionary throw
            // before the source is stored.
            snapshotSourceState.RawSessions = Sessions.ToDictionary(s => s.Id, s => s).ToImmutableDictionary();
            
            // An existing grid request object is kept, so its paging settings stay while its sorts
            // and filters are overwritten.
            snapshotSourceState.GridDataProcessingState = snapshotSourceState.GridDataProcessingState ?? new DataSourceRequest(); 
            snapshotSourceState.GridDataProcessingState.Sorts = Sorting;
            snapshotSourceState.GridDataProcessingState.Filters = GridFilters.ToList();
            snapshotSourceState.AdvancedFilters = AdvancedFilters ?? snapshotSourceState.AdvancedFilters;

            state.SessionSources = state.SessionSources.SetItem(snapshotSourceState.Id, snapshotSourceState);
        }
    }
}
