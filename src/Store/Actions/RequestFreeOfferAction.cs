/*
 * Marks the current user's license as having requested the free offer and assigns a shallow copy
 * of the profile back to the state; nothing happens when no profile or license info is loaded.
 */
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class RequestFreeOfferAction : IFiddlerAction
    {
        public void UpdateState(FiddlerState state)
        {
            if (state.UserProfile == null || state.UserProfile.LicenseInfo == null)
            {
                return;
            }
            var newProfile = state.UserProfile.ShallowCopy();
            newProfile.LicenseInfo.IsFreeOfferRequested = true;
            state.UserProfile = newProfile;
        }
    }
}
