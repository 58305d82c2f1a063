/*
 * Replaces a session source's snapshot metadata with a shallow copy of the given snapshot; the
 * source targeted is the one whose id equals the snapshot's Id.
 */
using Fiddler.WebUi.Models.SessionProcessing;
using Fiddler.WebUi.Store.States;
using Snapshot = Fiddler.WebUi.Services.Sessions.SessionData.Snapshot;


namespace Fiddler.WebUi.Store.Actions
{
    public class UpdateSnapshotMetadataAction : SessionsSourceActionBase
    {
        public Snapshot SnapshotMetadata { get; set; }

        /// <summary>
        /// metadata must not be null, because its Id is read for the base constructor.
        /// </summary>
        public UpdateSnapshotMetadataAction(Snapshot metadata) : base(metadata.Id)
        {
            SnapshotMetadata = metadata;
        }

        public override void UpdateSessionsSourceState(SessionsSourceState state)
        {
            state.SnapshotMetadata = SnapshotMetadata.ShallowCopy();
        }
    }
}
