namespace GUIClient.Api
{
    /// <summary>
    /// True when the client waits for the panel named on the command line to arrive.
    /// </summary>
    internal interface IWaitMode
    {
        bool Value { get; }
    }
}
