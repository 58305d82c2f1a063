/*
 * Records that the user skipped the free offer on a shallow copy of the profile, clears the
 * license's free-offer request flag, and then lets SetLicenseStateAction update the copy.
 */
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SkipFreeOfferAction : IFiddlerAction
    {
        public void UpdateState(FiddlerState state)
        {
            if (state.UserProfile == null)
            {
                return;
            }
            
            var newProfile = state.UserProfile.ShallowCopy();
            newProfile.HasSkippedFreeOffer = true;
            var setLicenseStateAction = new SetLicenseStateAction(newProfile.LicenseInfo);
            if (newProfile.LicenseInfo != null)
            {
                newProfile.LicenseInfo.IsFreeOfferRequested = false;
            }

            // This call comes after the flag is cleared, so UpdateLicense sees
            // IsFreeOfferRequested as false.
            setLicenseStateAction.UpdateLicense(newProfile);
            
            state.UserProfile = newProfile;
        }
    }
}
