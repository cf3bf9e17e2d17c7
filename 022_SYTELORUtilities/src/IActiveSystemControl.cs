/*
 * Contract for starting and stopping command-and-control with a status observer, reporting whether
 * it is active, and opening typed control over given areas.
 */
namespace SYTELOR.Utilities
{
    public interface IActiveSystemControl
    {
        bool IsActive { get; }

        void StartCommandAndControl(IPanelStatusObserver observer);

        void StopCommandAndControl();

        T BeginControl<T>(params int[] areas)
            where T : IPanelControl;
    }
}
