/*
 * Applies a new license to the user profile in the Fiddler state. UpdateState makes a shallow copy
 * of the profile, lets UpdateLicense set the license flags on it, then stores the copy back, so
 * the state ends up holding a new profile object.
 */
using Fiddler.WebUi.Models.License;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    /// <summary>
    /// Sets the license status for current client of new UI
    /// </summary>
    public class SetLicenseStateAction : IFiddlerAction
    {
        /// <summary>
        /// New license status
        /// </summary>
        public LicenseInfo License { get; set; }

        public SetLicenseStateAction(LicenseInfo license)
        {
            License = license;
        }

        public void UpdateState(FiddlerState state)
        {
            var profile = state.UserProfile.ShallowCopy();
            this.UpdateLicense(profile);
            state.UserProfile = profile;
        }

        public void UpdateLicense(Models.Users.UserProfile userProfile)
        {
            if (userProfile == null) return;

            if (License == null)
            {
                userProfile.LicenseInfo = null;
                return;
            }

            // With free access, the license counts as valid only once the user has skipped the
            // free offer. Otherwise it needs a current license whose name is not "Free", and any
            // pending free-offer request is cleared.
            if (License.HasFreeAccess)
            {
                License.HasValidLicense = userProfile.HasSkippedFreeOffer;
            }
            else
            {
                License.HasValidLicense = License.CurrentLicense != null && License.CurrentLicense.Name != "Free";
                License.IsFreeOfferRequested = false;
            }

            userProfile.LicenseInfo = License;
        }
    }
}
