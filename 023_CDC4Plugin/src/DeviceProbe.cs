/*
 * Implements IUdProbe for the device. Configure shows a modal configuration dialog and returns its
 * result as a string. Detect passes an async discovery to Utilities.FromTask. Find looks up record
 * ids by name over a new database connection. Discovery is reported as not supported, and
 * activator configurations pass through unchanged.
 */
using System;
using System.Data;
using Ace;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel;


internal sealed class DeviceProbe : IUdProbe
{

    private readonly IUdDbConnectionFactory connectionFactory;
    private readonly IUdEnvironmentInfo environmentInfo;
    private readonly IUdSysConfig sysConfig;
    /// <summary>
    /// Invoked on each Detect call, so each detection uses the factory this delegate returns at
    /// that moment.
    /// </summary>
    private readonly Func<IMessageFactory> messageFactoryProvider;


    internal DeviceProbe(
        IUdDbConnectionFactory connectionFactory,
        IUdEnvironmentInfo environmentInfo,
        IUdSysConfig sysConfig,
        Func<IMessageFactory> messageFactoryProvider)
    {
        this.connectionFactory = connectionFactory;
        this.environmentInfo = environmentInfo;
        this.sysConfig = sysConfig;
        this.messageFactoryProvider = messageFactoryProvider;
    }


    bool IUdProbe.DiscoverSupported
    {
        get
        {
            return false;
        }
    }


    string IUdProbe.Configure(
        string name,
        string configuration)
    {

        // A null configuration returns null without showing the dialog.
        if (configuration == null)
            return null;

        bool cancelled = false;
        var parameters = new DeviceConfiguration(environmentInfo, sysConfig, configuration);

        IUdConfigurationParameters result = global::CDC4Plugin.ConfigurationForm.ShowConfigurationDialog(
            environmentInfo,
            sysConfig,
            name,
            parameters,
            null,
            false,
            out cancelled);

        // A cancelled dialog also returns null, the same result as null input.
        if (cancelled)
            return null;

        // The chosen parameters are returned as their ToString text.
        return result.ToString();
    }


    string IUdProbe.ConvertActivatorConfiguration(
        string configuration)
    {
        // Returns the input string unchanged.
        return configuration;
    }


    IUdDeviceInfo IUdProbe.Detect(
        IUdConnection connection,
        string configuration)
    {

        return Utilities.FromTask<IUdDeviceInfo>(
            async () => await ProbeSettings.DiscoverDeviceAsync(
                environmentInfo,
                sysConfig,
                messageFactoryProvider(),
                connection,
                configuration),
            null);
    }


    int[] IUdProbe.Find(
        string name)
    {

        // Opens a new connection on each call and disposes it on return, including when the query
        // throws.
        using (IDbConnection connection = connectionFactory.CreateConnection())
        {
            return PanelDevice.QueryRecordIds(connection, name);
        }
    }


}
