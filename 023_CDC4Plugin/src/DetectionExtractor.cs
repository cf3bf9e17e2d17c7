/*
 * Adapts device discovery to the host. QueryActivator passes post-detection filter ids to a
 * QueryRunnerFactory, AsyncDeviceProbe runs a two-step probe over a connection, and DeviceInfo
 * wraps the discovery data the probe yields. The first step returns an opaque state object, and
 * the second step expects that object to be a pair of byte arrays. Each step builds its own
 * ProbeSettings with a fresh message factory, so the probe keeps nothing between calls.
 */
using Ace;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

#region Private Classes

//=========================================================================================
// Custom device information.
//=========================================================================================

internal sealed class DeviceInfo : Tuple<SYTELOR.Panel.Connection.DeviceDiscoveryData>, IUdDeviceInfo, IDisposable, IUdCustomDeviceInfo
{
    #region Internal Constructors

    /// <summary>
    /// Every identifier below is derived from this single discovery record, exposed as Item1.
    /// </summary>
    internal DeviceInfo(SYTELOR.Panel.Connection.DeviceDiscoveryData discoveryInfo)
        : base(discoveryInfo)
    {
    }

    #endregion Internal Constructors

    #region IUdDeviceInfo Members

    /// <summary>
    /// Gets the system-wide identifier.
    /// </summary>
    string IUdDeviceInfo.SystemIdentifier
    {
        // Combines model and serial, so model 4 and serial 1234 give "4 SN: 1234".
        get { return string.Format("{0} SN: {1}", Item1.Model, Item1.SerialNumber); }
    }

    /// <summary>
    /// Gets the display-friendly identifier.
    /// </summary>
    string IUdDeviceInfo.DisplayIdentifier
    {
        get
        {
            // A non-blank name wins. Otherwise mode 0 shows the bare version and any other mode is
            // appended, so version "2.1" in mode 3 shows "2.1 (Mode 3)".
            return string.IsNullOrWhiteSpace(Item1.Name)
                ? Item1.Mode == 0 ? Item1.Version : string.Format("{0} (Mode {1})", Item1.Version, Item1.Mode)
                : Item1.Name;
        }
    }

    /// <summary>
    /// Gets the model number.
    /// </summary>
    string IUdDeviceInfo.Model
    {
        get { return Item1.Model.ToString(); }
    }

    /// <summary>
    /// Gets the version number.
    /// </summary>
    string IUdDeviceInfo.Version
    {
        get { return Item1.Version; }
    }

    #endregion IUdDeviceInfo Members

    #region IUdCustomDeviceInfo Members

    /// <summary>
    /// Gets the custom name.
    /// </summary>
    string IUdCustomDeviceInfo.CustomIdentifier
    {
        get { return Item1.Name; }
    }

    #endregion IUdCustomDeviceInfo Members

    #region IDisposable Members

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting 
    /// unmanaged resources.
    /// </summary>
    void IDisposable.Dispose()
    {
        // Nothing is held to release, so disposal only suppresses finalization.
        GC.SuppressFinalize(this);
    }

    #endregion
}

//=========================================================================================
// Asset query activator.
//=========================================================================================

internal sealed class QueryActivator : IUdQueryActivator
{
    private readonly QueryRunnerFactory activator;

    internal QueryActivator(IUdDbConnectionFactory dbFactory)
    {
        this.activator = new QueryRunnerFactory(dbFactory);
    }

    #region IUdQueryActivator Members

    IUdQueryRunner IUdQueryActivator.Activate(Guid postDetectionFilterId, string jsonValue)
    {
        // Returns null when the filter id is not one the factory knows.
        return activator.CreateRunner(postDetectionFilterId, jsonValue);
    }

    #endregion
}

//=========================================================================================
// Asynchronous probe.
//=========================================================================================

internal sealed class AsyncDeviceProbe : IUdAsyncProbe
{
    #region Private Fields

    private readonly IUdEnvironmentInfo enviro;
    private readonly IUdSysConfig sysConfig;
    /// <summary>
    /// Invoked once per probe step, so each step gets its own message factory.
    /// </summary>
    private readonly Func<IMessageFactory> messageFactoryFactory;

    #endregion Private Fields

    #region Internal Constructors

    internal AsyncDeviceProbe(IUdEnvironmentInfo enviro, IUdSysConfig sysConfig, Func<IMessageFactory> messageFactoryFactory)
    {
        this.enviro = enviro;
        this.sysConfig = sysConfig;
        this.messageFactoryFactory = messageFactoryFactory;
    }

    #endregion Internal Constructors

    #region IUdAsyncProbe Members

    async Task<object> IUdAsyncProbe.InitializeDetection(IUdConnection connection, string connectionInfo)
    {
        return await new ProbeSettings(enviro, sysConfig, connection, messageFactoryFactory(), connectionInfo).InitializeProbe();
    }

    async Task<IUdDeviceInfo> IUdAsyncProbe.FinalizeDetection(IUdConnection connection, string connectionInfo, object detectionState)
    {
        // The state must be a boxed KeyValuePair<byte[], byte[]>, and any other object makes this
        // cast throw.
        var probeKeys = (KeyValuePair<byte[], byte[]>)detectionState;
        var chain = new ProbeSettings(enviro, sysConfig, connection, messageFactoryFactory(), connectionInfo)
            .FinalizeProbe(probeKeys);
        var discoveryData = await chain;
        // A null discovery result is passed on as null instead of being wrapped in a DeviceInfo.
        return discoveryData != null ? new DeviceInfo(discoveryData) : null;
    }

    #endregion IUdAsyncProbe Members
}

#endregion Private Classes
