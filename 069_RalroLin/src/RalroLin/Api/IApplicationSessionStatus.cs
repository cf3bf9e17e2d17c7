namespace RalroLin.Api
{
    /// <summary>
    /// Describes the application session status.
    /// </summary>
    public interface IApplicationSessionStatus
    {
        /// <summary>
        /// Checks whether the specified session is alive.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <returns>True if the session is alive, false otherwise.</returns>
        bool IsSessionAlive(int sessionId);
    }
}
