/*
 * States a service moves through, reported in StatusEventArgs on each change.
 */
namespace ServicesManager
{
    public enum ServiceStatus
    {
        None,
        Faulted,
        NotFound,
        Invalid, 
        Checking,
        CheckingWorking,
        Ready,
        Registering,
        Working
    }
}
