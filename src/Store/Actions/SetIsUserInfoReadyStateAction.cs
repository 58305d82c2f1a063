/*
 * Sets the top-level IsUserInfoReady flag of the app state, and writes it only when the new value
 * differs, so sending the same value again leaves the state untouched.
 */
using Fiddler.WebUi.Models.Users;
using Fiddler.WebUi.Services;
using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
    public class SetIsUserInfoReadyStateAction : IFiddlerAction
    {
        public bool IsUserInfoReady { get; set; }

        public SetIsUserInfoReadyStateAction(bool isUserInfoReady)
        {
            IsUserInfoReady = isUserInfoReady;
        }

        public void UpdateState(FiddlerState state)
        {
            if (state.IsUserInfoReady != IsUserInfoReady)
            {
                state.IsUserInfoReady = IsUserInfoReady;
            }
        }
    }
}
