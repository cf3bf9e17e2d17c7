/*
 * Wraps another IServiceFactory so that repeated CreateService calls hand back one shared instance
 * for as long as it stays alive. The instance is held only through a WeakReference, so it can
 * still be garbage collected. The WeakReference object also serves as the lock. The inner factory
 * runs outside that lock, and Dispose disposes whatever instance is still reachable.
 */
using System;
using System.Threading;

internal sealed class CachedServiceSource : IServiceFactory, IDisposable
{
    private readonly IServiceFactory factory;
    private readonly WeakReference<object> cachedService = new WeakReference<object>(null);

    internal CachedServiceSource(IServiceFactory factory)
    {
        this.factory = factory;
    }

    object IServiceFactory.CreateService(IServiceProvider provider)
    {
        object existing;
        lock (cachedService)
        {
            if (cachedService.TryGetTarget(out existing))
            {
                return existing;
            }
        }
        // Creating outside the lock keeps a slow factory from blocking other callers. Two threads
        // may both create an instance, and the re-check below decides which one is kept.
        object created = factory.CreateService(provider);
        try
        {
            lock (cachedService)
            {
                if (cachedService.TryGetTarget(out existing))
                {
                    return existing;
                }
                cachedService.SetTarget(created);
            }
            // Exchange clears created, so the finally block disposes it only when another thread's
            // instance was returned instead, that is, the losing thread's copy.
            return Interlocked.Exchange(ref created, null);
        }
        finally
        {
            IDisposable disposable = created as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    void IDisposable.Dispose()
    {
        object service;
        if (cachedService.TryGetTarget(out service))
        {
            IDisposable disposable = service as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            cachedService.SetTarget(null);
        }
    }
}
