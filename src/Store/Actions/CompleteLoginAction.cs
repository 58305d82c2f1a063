/*
 * Marks the user profile as logged in and stores the user's name and PII-consent flag, working on
 * a shallow copy of the profile.
 */
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class CompleteLoginAction : IFiddlerAction
    {
        public string Name { get; set; }
        public bool RequiresPiiConsent { get; set; }

        public CompleteLoginAction(string name, bool requiresPiiConsent)
        {
            Name = name;
            RequiresPiiConsent = requiresPiiConsent;
        }
        
        public void UpdateState(FiddlerState state)
        {
            // When no profile is loaded, the action does nothing.
            if (state.UserProfile != null)
            {
                // The copy is edited and then assigned back, so the state gets a new profile
                // reference instead of a change to the old object.
                var newProfile = state.UserProfile.ShallowCopy();
                newProfile.IsLoginCompleted = true;
                newProfile.Name = Name;
                newProfile.RequiresPiiConsent = RequiresPiiConsent;
                state.UserProfile = newProfile;
            }
        }
    }
}
