/*
 * Records in the app state whether local snapshots have finished loading; the flag is written only
 * when it changes, so repeating the same value leaves the state untouched.
 */
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetLocalSnapshotsLoadingStateAction : IFiddlerAction
    {
        public bool AreLocalSnapshotsLoaded { get; set; }
        
        public SetLocalSnapshotsLoadingStateAction(bool areLocalSnapshotsLoaded)
        {
            AreLocalSnapshotsLoaded = areLocalSnapshotsLoaded;
        }
        
        public void UpdateState(FiddlerState state)
        {
            if (state.AreLocalSnapshotsLoaded != AreLocalSnapshotsLoaded)
            {
                state.AreLocalSnapshotsLoaded = AreLocalSnapshotsLoaded;
            }
        }
    }
}
