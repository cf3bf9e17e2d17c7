/*
 * Outcome of IServiceManager.Init when it sets up the defined services.
 */
namespace ServicesManager
{
    public enum ServiceinitResult
    {
        OK,
        NoServicesDefined,
        ServiceLimitReached
    }
}
