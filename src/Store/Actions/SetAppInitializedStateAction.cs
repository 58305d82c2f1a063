/*
 * Records on the profile whether the user has initialized the app, then replaces the profile with
 * a shallow copy of itself.
 */
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetAppInitializedStateAction : IFiddlerAction
    {
        public bool IsInitialized { get; set; }

        public SetAppInitializedStateAction(bool isInitialized)
        {
            IsInitialized = isInitialized;
        }
        
        public void UpdateState(FiddlerState state)
        {
            if (state.UserProfile != null)
            {
                state.UserProfile.HasInitializedTheApp = IsInitialized;
            }

            // When the profile is null, the null-conditional keeps UserProfile null.
            state.UserProfile = state.UserProfile?.ShallowCopy(); // notify of state change
        }
    }
}
