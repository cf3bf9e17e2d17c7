/*
 * Holds an application session resolved from a newly built IoC container and keeps it alive with a
 * one-minute timer until it is disposed. InitializeLifetimeService returns null, so the remoting
 * lease never expires. The timer callback and Dispose share one lock. A disposal waits for a
 * running keep-alive to finish, while a keep-alive that finds the lock taken skips that tick.
 */
using System;
using System.Threading;
using RalroLin;
using RalroLin.Api;
using ZalvaRel.IoC;

namespace CommunicationMonitor
{
    internal class LoggerSession : MarshalByRefObject, IDisposable
    {
        private readonly IApplicationSession appSession;
        private readonly Timer keepAliveTimer;
        private readonly object criticalSection;
        private bool disposed;

        private LoggerSession()
        {
            var serviceProvider = Bootstrap();

            criticalSection = new object();
            appSession = serviceProvider.Resolve<IApplicationSession>();

            var span = TimeSpan.FromMinutes(1);
            // The first tick comes one minute after construction, then one every minute.
            keepAliveTimer = new Timer(KeepAlive, null, span, span);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        private void KeepAlive(object state)
        {
            var lockTaken = false;
            try
            {
                Monitor.TryEnter(criticalSection, ref lockTaken);

                if (lockTaken)
                    appSession.KeepAlive();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(criticalSection);
            }
        }

        void IDisposable.Dispose()
        {
            lock (criticalSection)
            {
                // The flag turns repeated disposal into a no-op, so the timer is disposed and the
                // session ended only once.
                if (!disposed)
                {
                    disposed = true;
                    keepAliveTimer.Dispose();
                    appSession.End();
                }
            }
        }

        private static IServiceProvider Bootstrap()
        {
            return IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.ServicesManager, SessionType.ServicesManager, Program.MonitorPlugin)
                .ToServiceProvider();
        }
    }
}
