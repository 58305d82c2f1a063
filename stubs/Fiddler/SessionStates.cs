// Stand-in for the outside capture engine, written from the project's callers.

namespace Fiddler
{
    /// <summary>
    /// The stages a session passes through while it is executed.
    /// </summary>
    public enum SessionStates
    {
        Created,
        SendingRequest,
        ReadingResponse,
        Done,
        Aborted
    }

    /// <summary>
    /// Marks handed to Session.SetBitFlag, which keeps none of them.
    /// </summary>
    [System.Flags]
    public enum SessionFlags
    {
        RequestGeneratedByFiddler = 1
    }

    /// <summary>
    /// Handles a session's move from one state to the next.
    /// </summary>
    public delegate void SessionStateHandler(SessionStates oldState, SessionStates newState);
}
