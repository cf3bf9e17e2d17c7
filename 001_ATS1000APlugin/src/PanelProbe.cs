/*
 * Detects a panel over a connection and finds device identifiers in the database. Detect wraps the
 * result of ProbeHelper.Detect in a DeviceInfo, and returns null when nothing is detected. Find
 * opens a new database connection for each call and disposes it after reading. Both
 * Configure-style members return null.
 */
using IXRIREL.Panel.Connection;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;

internal sealed class PanelProbe : IUdProbe
{
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUdFailureLog _failureLog;

    internal PanelProbe(IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog)
    {
        _connectionFactory = connectionFactory;
        _failureLog = failureLog;
    }

    bool IUdProbe.DiscoverSupported => true;

    string IUdProbe.Configure(string configuration, string targetType)
    {
        return null;
    }

    string IUdProbe.ConvertActivatorConfiguration(string configurationXml)
    {
        return null;
    }

    IUdDeviceInfo IUdProbe.Detect(IUdConnection connection, string targetType)
    {
        var discoveryData = ProbeHelper.Detect(_failureLog, connection);
        return discoveryData == null ? null : new DeviceInfo(discoveryData);
    }

    int[] IUdProbe.Find(string filter)
    {
        using (var dbConnection = _connectionFactory.CreateConnection())
        {
            return PanelDevicePlugin.ReadDeviceIdentifiers(dbConnection, filter);
        }
    }
}
