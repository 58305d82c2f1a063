using System.Collections.Generic;
using System.Collections.Immutable;
using Fiddler.WebUi.Models.Users;
using Fiddler.WebUi.Services.Sessions.SessionData;

namespace Fiddler.WebUi.Store.States
{
    /// <summary>
    /// Represents complete state of Fiddler at one moment in time
    /// </summary>
    public class FiddlerState
    {
        /// <summary>
        /// Indicates whether the local sessions snapshots are loaded
        /// </summary>
        public bool AreLocalSnapshotsLoaded { get; set; }

        /// <summary>
        /// Indicates whether the user info is fetched from the cloud API
        /// </summary>
        public bool IsUserInfoReady { get; set; }

        /// <summary>
        /// Holds the profile and licence; SetLicenseStateAction replaces it with a shallow copy
        /// rather than editing it in place.
        /// </summary>
        public UserProfile UserProfile { get; set; }

        /// <summary>
        /// Session sources are grouped by id in the dictionary
        /// </summary>
        public ImmutableDictionary<System.Guid, SessionsSourceState> SessionSources { get; set; }
            = new Dictionary<System.Guid, SessionsSourceState>
            {
                // The first source is the Live sessions source which is always available and can't be deleted
                // Since this is the only Live sessions source we can harcode its id
                { SessionDataService.LiveSessionsSourceId, new SessionsSourceState(SessionDataService.LiveSessionsSourceId) { AutoScrollToBottom = true }}
            }.ToImmutableDictionary();
    }
}
