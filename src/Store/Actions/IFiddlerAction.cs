using Fiddler.WebUi.Store.States;
using Redux;

namespace Fiddler.WebUi.Store.Actions
{
    /// <summary>
    /// Unifies actions that both change Store's state and require potentially non pure Frontend side-effects.
    /// Note that it does not offer strong typing for side-effects, meaning that it's up to the developer to
    /// keep track of defined explicit effects for each action.
    /// </summary>
    public interface IFiddlerAction : IAction
    {
        /// <summary>
        /// Update Store's state.
        /// This method is usually invoked implicitly by alternative forms of SetState methods,
        /// and shouldn't be typically invoked explicit.
        /// </summary>
        void UpdateState(FiddlerState state);
    }
}
