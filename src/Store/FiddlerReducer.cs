/*
 * Reduces store state. A reset action returns a fresh FiddlerState. A Fiddler action mutates the
 * given state in place and returns the same instance. Any other action returns the state
 * unchanged.
 */
using Fiddler.WebUi.Store.Actions;
using Fiddler.WebUi.Store.States;
using Redux;

namespace Fiddler.WebUi.Store
{
    public class FiddlerReducer
    {
        public static FiddlerState Reduce(FiddlerState state, IAction action)
        {
            if (action is ResetStateAction)
            {
                return new FiddlerState();
            }

            if (action is IFiddlerAction fiddlerAction)
            {
                fiddlerAction.UpdateState(state);
                return state;
            }

            return state;
        }
    }
}
