using System;

/// <summary>
/// The device cache's second and third arrival sources. No such source is in the sources (USB
/// arrivals come through PluginHostWorker), so this worker keeps the handlers it is given and never
/// raises an arrival or a removal.
/// </summary>
internal sealed class NullArrivalSource : IBackgroundWorker
{
    private EventHandler<ConnectionEventArgs> deviceArrived;
    private EventHandler<ConnectionEventArgs> deviceRemoved;

    void IBackgroundWorker.AddStatusChanged(EventHandler<ConnectionEventArgs> handler)
    {
        deviceArrived += handler;
    }

    void IBackgroundWorker.RemoveStatusChanged(EventHandler<ConnectionEventArgs> handler)
    {
        deviceArrived -= handler;
    }

    void IBackgroundWorker.AddProgressChanged(EventHandler<ConnectionEventArgs> handler)
    {
        deviceRemoved += handler;
    }

    void IBackgroundWorker.RemoveProgressChanged(EventHandler<ConnectionEventArgs> handler)
    {
        deviceRemoved -= handler;
    }

    void IBackgroundWorker.ClearStatusHandlers()
    {
    }

    void IBackgroundWorker.ClearProgressHandlers()
    {
    }
}
