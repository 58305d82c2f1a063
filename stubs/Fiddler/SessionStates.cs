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
    /// Marks set on a session with Session.SetBitFlag.
    /// </summary>
    [System.Flags]
    public enum SessionFlags
    {
        None = 0,
        RequestGeneratedByFiddler = 1
    }

    /// <summary>
    /// Handles a session's move from one state to the next.
    /// </summary>
    public delegate void SessionStateHandler(SessionStates oldState, SessionStates newState);
}
