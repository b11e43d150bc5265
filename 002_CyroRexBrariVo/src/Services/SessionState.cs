namespace CyroRex.BrariVo.Services
{
    /// <summary>
    /// Represents a Session state.
    /// </summary>
    internal enum SessionState
    {
        /// <summary>
        /// Session has been created but not opened.
        /// </summary>
        Created = 0,

        /// <summary>
        /// Session has been opened and is now available
        /// for sending/receiving data to the terminal.
        /// </summary>
        Opened = 1,

        /// <summary>
        /// Session has been closed and cannot be used anymore.
        /// </summary>
        Closed = 2
    }
}
