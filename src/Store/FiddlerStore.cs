using Fiddler.WebUi.Store.States;
using Redux;

namespace Fiddler.WebUi.Store
{
    /// <summary>
    /// The program's single store: the whole FiddlerState, changed only by dispatched actions.
    /// </summary>
    public class FiddlerStore : Store<FiddlerState>
    {
        public FiddlerStore() : base(FiddlerReducer.Reduce, new FiddlerState())
        {
        }
    }
}
