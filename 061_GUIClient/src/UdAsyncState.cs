namespace GUIClient
{
    /// <summary>
    /// Whether an asynchronous operation (select, connect, disconnect) is running on a panel.
    /// </summary>
    internal enum UdAsyncState
    {
        None,
        InProgress,
    }
}
