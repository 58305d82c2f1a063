using MessagePack;

namespace Fiddler.WebUi.Store.States
{
    /// <summary>
    /// Base class for all states.
    /// Provides a method for shallow copying states.
    /// </summary>
    public abstract class FiddlerStateBase<T>
    {
        /// <summary>
        /// Returns a shallow copy of this state
        /// </summary>
        public T ShallowCopy() => (T)this.MemberwiseClone();
    }
}
