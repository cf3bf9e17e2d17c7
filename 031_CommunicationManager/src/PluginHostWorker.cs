/*
 * Runs a background STA thread that hosts a device notification window and a Windows Forms message
 * loop, and relays the window's arrival and removal callbacks to subscribers added through the
 * IBackgroundWorker methods. ClearStatusHandlers starts that thread, but only in standalone mode,
 * and ClearProgressHandlers stops it. The workerThread field is swapped with Interlocked, so only
 * one caller starts or stops a given thread.
 */
using System;
using System.Threading;

internal sealed class PluginHostWorker : IBackgroundWorker
{
    private readonly UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo;
    private readonly RalroLin.Api.IRunningPlugins runningPlugins;
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    private readonly RalroLin.Api.ILog log;
    private EventHandler<ConnectionEventArgs> deviceArrived;
    private EventHandler<ConnectionEventArgs> deviceRemoved;
    private Thread workerThread;

    internal PluginHostWorker(
        UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo,
        RalroLin.Api.IRunningPlugins runningPlugins,
        UdPluginApi.Utilities.IUdFailureLog failureLog,
        RalroLin.Api.ILog log)
    {
        this.environmentInfo = environmentInfo;
        this.runningPlugins = runningPlugins;
        this.failureLog = failureLog;
        this.log = log;
    }

    /// <summary>
    /// Status handlers subscribe to the arrival event and progress handlers to the removal event.
    /// </summary>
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
        // The null check is only a quick pre-test. The compare-exchange decides any race: only the
        // caller that installs its thread starts it, and the losing caller's unstarted thread is
        // dropped.
        if (environmentInfo.IsStandalone && workerThread == null)
        {
            var thread = new Thread((ParameterizedThreadStart)RunMessageLoop);
            if (Interlocked.CompareExchange(ref workerThread, thread, (Thread)null) == null)
            {
                // Apartment state can only be set before Start. The background flag keeps this
                // thread from holding the process open.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    void IBackgroundWorker.ClearProgressHandlers()
    {
        var thread = workerThread;
        if (thread != null)
        {
            // Clearing the field first lets a later ClearStatusHandlers start a fresh thread.
            // After Interrupt, the thread gets 1000 ms to end before Abort is called.
            if (Interlocked.CompareExchange(ref workerThread, (Thread)null, thread) == thread)
            {
                thread.Interrupt();
                if (!thread.Join(1000))
                    thread.Abort();
            }
        }
    }

    private void OnDeviceArrived(object sender, ConnectionEventArgs e)
    {
        // The ?. reads the delegate once, so a concurrent removal cannot cause a null call. Sender
        // is replaced with this worker.
        deviceArrived?.Invoke(this, e);
    }

    private void OnDeviceRemoved(object sender, ConnectionEventArgs e)
    {
        deviceRemoved?.Invoke(this, e);
    }

    private void RunMessageLoop(object state)
    {
        DeviceNotificationWindow window = new DeviceNotificationWindow(runningPlugins, failureLog, log);
        try
        {
            window.AddArrivedHandler(OnDeviceArrived);
            window.AddRemovedHandler(OnDeviceRemoved);
            window.EnumerateDevices();
            // This call blocks the thread in a message loop. The finally block detaches the
            // handlers once the loop returns or an exception ends it.
            System.Windows.Forms.Application.Run();
        }
        finally
        {
            window.RemoveArrivedHandler(OnDeviceArrived);
            window.RemoveRemovedHandler(OnDeviceRemoved);
        }
    }
}
