using Fiddler.WebUi.Models.Sessions;
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Services.Sessions.SessionData;
using Kendo.Mvc.UI;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Fiddler.WebUi.Store.States
{
    /// <summary>
    /// Serialized with MessagePack under string keys; renaming a key changes the serialized shape.
    /// </summary>
    [MessagePackObject]
    public class DataResultState : FiddlerStateBase<DataResultState>
    {
        [Key("result")]
        public DataSourceResult Result { get; set; }

        public DataResultState(DataSourceResult result)
        {
            Result = result;
        }
    }

    /// <summary>
    /// Skip and take of the grid's vertical scroll window, serialized with MessagePack under the
    /// keys "skip" and "take".
    /// </summary>
    [MessagePackObject]
    public class ScrollState : FiddlerStateBase<ScrollState>
    {
        [Key("skip")]
        public int Skip { get; set; }

        [Key("take")]
        public int Take { get; set; }

        public ScrollState(int skip, int take)
        {
            Skip = skip;
            Take = take;
        }
    }

    /// <summary>
    /// Holds the state for one loaded sessions source (e.g. SAZ archive, HAR archive, current fiddler session, localhost sessions)
    /// </summary>
    public class SessionsSourceState : FiddlerStateBase<SessionsSourceState>
    {
        /// <summary>
        /// Incremented each time we insert a new session into grid. Used for UI ids.
        /// </summary>
        public int NextDisplayId { get; set; } = 1;

        /// <summary>
        /// Key of this source in FiddlerState.SessionSources; the base action writes the updated
        /// copy back under this id.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// During the data processing we map Id's for sessions
        /// for smaller memory footprint.
        /// </summary>
        public ImmutableDictionary<int, SessionListItem> RawSessions { get; set; } = ImmutableDictionary<int, SessionListItem>.Empty;

        /// <summary>
        /// Processed sessions with updated ids
        /// </summary>
        public Dictionary<int, SessionListItem> ProcessedSessions { get; set; } = new Dictionary<int, SessionListItem>();

        /// <summary>
        /// The state of the sessions grid "auto-scroll to bottom"
        /// </summary>
        public bool AutoScrollToBottom { get; set; } = false;

        /// <summary>
        /// Indicates if we have sessions available for the selected offline session source 
        /// </summary>
        public bool DataProcessingStarted { get; set; } = false;

        /// <summary>
        /// State of the session processing (applied filter + sorting)
        /// </summary>
        public DataSourceRequest GridDataProcessingState { get; set; } = null;

        /// <summary>
        /// Id's of the selected sessions in the sessions grid
        /// </summary>
        public ImmutableHashSet<int> SelectedSessionIds { get; set; } = ImmutableHashSet<int>.Empty;

        /// <summary>
        /// The current id used for range selection of session
        /// </summary>
        public int SessionsRangeSelectionFromId { get; set; } = -1;

        /// <summary>
        /// State of the grid vertical scroll
        /// </summary>
        public ScrollState ScrollState { get; set; } = new ScrollState(0, 50);

        /// <summary>
        /// Advanced filters state
        /// </summary>
        public AdvancedFilters AdvancedFilters { get; set; } = new AdvancedFilters();

        /// <summary>
        /// Free text search state
        /// </summary>
        public Search Search { get; set; } = new Search();

        /// <summary>
        /// Snapshot metadata, populated when a snapshot is loaded.
        /// </summary>
        public Snapshot SnapshotMetadata { get; set; } = null;

        /// <summary>
        /// Value that allows us to track each time the user wants to load sessions
        /// </summary>
        public System.Guid SessionsGridLoaderTrigger { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Every other field starts from its default, so a new source has no sessions, no selection
        /// and a range anchor of -1.
        /// </summary>
        public SessionsSourceState(Guid id)
        {
            this.Id = id;
        }
    }
}
