using System;
using System.Threading.Tasks;
using BraleNix.PanelManager;
using BraleNix.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

/// <summary>
/// The Asynchronous Probe.
/// </summary>
internal sealed class DeviceProbe : IUdAsyncProbe
{
    /// <summary>
    /// The utility's failure log.
    /// </summary>
    private readonly IUdFailureLog log;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceProbe"/> class.
    /// </summary>
    /// <param name="log">The Utility's failure log.</param>
    internal DeviceProbe(IUdFailureLog log)
    {
        this.log = log;
    }

    /// <summary>
    /// Start the probe task.
    /// This method should only kick off the probing activity and return.
    /// This method does not get called on the UI thread and should not touch/update UI elements.
    /// It must call FinalizeDetection on completion of the probing activity.
    /// Provide the return value from the task to FinalizeDetection so that it has all the data it needs to pure-up the results.
    /// If there is no task to perform, return and empty task.
    /// </summary>
    /// <param name="port">The port to probe.</param>
    /// <param name="charsetName">Character set of data read from port.</param>
    /// <returns>The probe task.</returns>
    Task<object> IUdAsyncProbe.InitializeDetection(IUdConnection port, string charsetName)
    {
        // Wraps the Begin/End pair into a task so the framework can await it; the port is passed
        // as the begin state and no extra async state is used.
        return Task.Factory.FromAsync<IUdConnection, object>(
            ProbeConnection.BeginInitialize, ProbeConnection.EndInitialize, port, null);
    }

    /// <summary>
    /// The Finalization of Detection.
    /// </summary>
    /// <param name="connection">The Connection.</param>
    /// <param name="charsetName">The Port's Character Set.</param>
    /// <param name="probeResult">The Probe Result.</param>
    /// <returns>The Device Info.</returns>
    async Task<IUdDeviceInfo> IUdAsyncProbe.FinalizeDetection(
        IUdConnection connection, string charsetName, object probeResult)
    {
        // The result of InitializeDetection is handed back unchanged to the finalize step,
        // together with the failure log, so probing is split across two asynchronous phases.
        var data = await Task.Factory.FromAsync<IUdFailureLog, IUdConnection, object, DeviceDiscoveryData>(
            ProbeConnection.BeginFinalize, ProbeConnection.EndFinalize, this.log, connection, probeResult, null);
        // A null discovery result means no supported panel answered, and the framework receives
        // null rather than an empty device info.
        return data == null ? null : new DeviceInfoAdapter(data);
    }
}
