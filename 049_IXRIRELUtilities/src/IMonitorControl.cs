/*
 * Starts, stops or pauses a monitor, each returning a bool.
 */
namespace IXRIREL.Utilities
{
    public delegate void StartDelegate();

    public interface IMonitorControl : IPanelControl
    {
        bool Start();
        bool Stop();
        bool Pause();
    }
}
