namespace GUIClient.Api
{
    /// <summary>
    /// Restarts the idle time count.
    /// </summary>
    internal interface IIdleDetector
    {
        void Reset();
    }
}
