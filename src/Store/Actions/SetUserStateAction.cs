/*
 * Installs a new user profile and marks the user info as ready, even when the profile is null.
 */
using Fiddler.WebUi.Models.Users;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetUserStateAction : IFiddlerAction
    {
        public UserProfile User { get; set; }
        
        public SetUserStateAction(UserProfile user)
        {
            User = user;
        }
        
        public void UpdateState(FiddlerState state)
        {
            // The license goes through SetLicenseStateAction.UpdateLicense before the profile is
            // stored, so whatever that call does to the profile is done before the state sees it.
            if (User != null && User.LicenseInfo != null)
            {
                var setLicenseStateAction = new SetLicenseStateAction(User.LicenseInfo);
                setLicenseStateAction.UpdateLicense(User);
            }
            
            state.UserProfile = User;
            state.IsUserInfoReady = true;
        }
    }
}
