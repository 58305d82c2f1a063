// Stand-in for the outside state container library: actions, a reducer and a store that holds one state.

using System;
using System.Collections.Generic;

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
    /// a time under a lock; subscribers get the current state when they subscribe and each new state
    /// after every dispatch, in dispatch order, on the dispatching thread.
    /// </summary>
    public class Store<TState> : IObservable<TState>
    {
        private readonly object syncRoot = new object();
        private readonly Reducer<TState> reducer;
        private readonly List<IObserver<TState>> observers = new List<IObserver<TState>>();
        private TState state;

        public Store(Reducer<TState> reducer, TState initialState)
        {
            this.reducer = reducer ?? throw new ArgumentNullException(nameof(reducer));
            this.state = initialState;
        }

        public IAction Dispatch(IAction action)
        {
            lock (syncRoot)
            {
                state = reducer(state, action);
                foreach (IObserver<TState> observer in observers.ToArray())
                {
                    observer.OnNext(state);
                }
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

        public IDisposable Subscribe(IObserver<TState> observer)
        {
            if (observer == null)
            {
                throw new ArgumentNullException(nameof(observer));
            }

            lock (syncRoot)
            {
                observers.Add(observer);
                observer.OnNext(state);
            }

            return new Subscription(this, observer);
        }

        private void Unsubscribe(IObserver<TState> observer)
        {
            lock (syncRoot)
            {
                observers.Remove(observer);
            }
        }

        private class Subscription : IDisposable
        {
            private Store<TState> store;
            private readonly IObserver<TState> observer;

            public Subscription(Store<TState> store, IObserver<TState> observer)
            {
                this.store = store;
                this.observer = observer;
            }

            public void Dispose()
            {
                store?.Unsubscribe(observer);
                store = null;
            }
        }
    }
}
