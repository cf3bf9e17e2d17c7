/// <summary>
/// Source of a status that can be queried and reset.
/// </summary>
internal interface IStatusSource
{
    /// <summary>
    /// True when the status can be read.
    /// </summary>
    bool IsReady();

    /// <summary>
    /// Current status value; its type depends on the implementer.
    /// </summary>
    object GetStatus();

    /// <summary>
    /// Clears the status back to its initial state.
    /// </summary>
    void Reset();
}
