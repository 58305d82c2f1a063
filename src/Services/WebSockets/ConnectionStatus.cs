namespace Fiddler.WebUi.Services.WebSockets
{
    /// <summary>
    /// The explicit numbers leave gaps (1, 3 and 4 are absent), so a status outside these four
    /// values can appear after a cast.
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// The WebSocket has not connected.
        /// </summary>
        NotConnected,

        /// <summary>
        /// The WebSocket is connected.
        /// </summary>
        Open = 2,

        /// <summary>
        /// The WebSocket is closed.
        /// </summary>
        Closed = 5,

        /// <summary>
        /// The WebSocket connection was aborted.
        /// </summary>
        Aborted = 6
    }
}
