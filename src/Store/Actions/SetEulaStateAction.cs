/*
 * Stores whether the user accepted the EULA on a shallow copy of the profile and assigns that copy
 * back to the state; when no profile is loaded, nothing changes.
 */
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetEulaStateAction : IFiddlerAction
    {
        public bool HasAcceptedEula { get; set; }

        public SetEulaStateAction(bool acceptedEula)
        {
            HasAcceptedEula = acceptedEula;
        }
        
        public void UpdateState(FiddlerState state)
        {
            if (state.UserProfile != null)
            {
                var newProfile = state.UserProfile.ShallowCopy();
                newProfile.HasAcceptedEula = HasAcceptedEula;
                state.UserProfile = newProfile;
            }
        }
    }
}
