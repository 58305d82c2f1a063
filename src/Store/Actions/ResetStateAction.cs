using Fiddler.WebUi.Store.States;

namespace Fiddler.WebUi.Store.Actions
{
	/// <summary>
	/// Resets the Fiddler state into the initial state (i.e. where bus started)
	/// </summary>
	public class ResetStateAction : IFiddlerAction
	{
		/// <summary>
		/// Leaves the state untouched, so dispatching this action changes nothing.
		/// </summary>
		public void UpdateState(FiddlerState state)
		{
            // We don't have some kind of "Reset" button, this feature is not fully implemented
            // This is a noop for now
		}
	}
}
