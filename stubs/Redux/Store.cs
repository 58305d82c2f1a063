// Stand-in for the outside state container library: actions, a reducer and a store that holds one state.

namespace Redux
{
    /// <summary>
    /// Marks an object that can be dispatched to a store.
    /// </summary>
    public interface IAction
    {
    }

    /// <summary>
    /// Computes the next state from the current state and an action.
    /// </summary>
    public delegate TState Reducer<TState>(TState previousState, IAction action);

    /// <summary>
    /// Holds the state and replaces it with the reducer's result on each dispatch. Dispatches run one at
    /// a time under a lock.
    /// </summary>
    public class Store<TState>
    {
        private readonly object syncRoot = new object();
        private readonly Reducer<TState> reducer;
        private TState state;

        public Store(Reducer<TState> reducer, TState initialState)
        {
            this.reducer = reducer;
            this.state = initialState;
        }

        public IAction Dispatch(IAction action)
        {
            lock (syncRoot)
            {
                state = reducer(state, action);
            }

            return action;
        }

        public TState GetState()
        {
            lock (syncRoot)
            {
                return state;
            }
        }
    }
}
