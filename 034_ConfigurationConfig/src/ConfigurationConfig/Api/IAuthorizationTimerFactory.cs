using System;
using System.Timers;

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Starts the periodic check of the logged in operator.
    /// </summary>
    public interface IAuthorizationTimerFactory
    {
        IDisposable Start(ElapsedEventHandler handler, ElapsedEventHandler userUnboundHandler, int serviceSessionInterval);
    }
}
