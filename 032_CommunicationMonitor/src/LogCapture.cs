using System;
using System.Reflection;

namespace CommunicationMonitor
{
    /// <summary>
    /// Keeps a services-manager session (<see cref="LoggerSession"/>) open for as long as the monitor
    /// runs. The session is built in its own application domain, so its services are registered
    /// apart from the monitor's.
    /// </summary>
    internal sealed class LogCapture : IDisposable
    {
        private readonly AppDomain domain;
        private readonly IDisposable session;

        internal LogCapture()
        {
            domain = AppDomain.CreateDomain(nameof(LogCapture));
            session = (IDisposable)domain.CreateInstanceAndUnwrap(
                typeof(LoggerSession).Assembly.FullName,
                typeof(LoggerSession).FullName,
                false,
                BindingFlags.Instance | BindingFlags.NonPublic,
                null,
                null,
                null,
                null);
        }

        public void Dispose()
        {
            session.Dispose();
            AppDomain.Unload(domain);
        }
    }
}
