/*
 * Answers the panel connection callbacks for the plugin. Every callback other than
 * VerifyConfiguration does nothing or returns a fixed value: no encryption key, empty credentials,
 * null or the passed-in value for settings, and false for common users. VerifyConfiguration reads
 * the stored firmware revision and system identifier for the current device and compares its
 * protocol with the one the panel reports during discovery. When the stored one is lower, it
 * reports a warning through the retry callback and then upgrades the device.
 */
using BraleNix.Panel.Connection;
using BraleNix.PanelManager;
using BraleNix.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed class PanelEventHandler : IPanelConnectionEvents
{
    private readonly IUdContext context;

    internal PanelEventHandler(IUdContext context)
    {
        this.context = context;
    }

    void IPanelConnectionEvents.CommunicationTimeout(string message)
    {
        // Do nothing.
    }

    byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode reference)
    {
        return null;
    }

    KeyValuePair<string, string> IPanelConnectionEvents.GetCredentials(Action<Exception> retry)
    {
        return new KeyValuePair<string, string>(string.Empty, string.Empty);
    }

    void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData discovery, Action<Exception> retry, bool output, bool verbose)
    {
        // Both stay at their defaults when no row matches the device; panelId is then passed as
        // null to UpgradeDevice.
        var panel = default(PanelVersion);
        var panelId = default(int?);

        // Retrieve the panel configuration.
        using (var connection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = Resources.PluginInterface_ConfigurationSearch;
            command.AddParameter(@"@device", DbType.Int32).Value = context.Resolve<UdPluginApi.Framework.Context.IUdContextInfo>().DeviceIdentifier;
            using (var r = command.ExecuteReader())
            {
                if (r.Read())
                {
                    panel = new PanelVersion(r.GetString(r.GetOrdinal("firmware_revision_")));
                    panelId = r.GetInt32(r.GetOrdinal("system_identifier"));
                }
            }
        }

        // Attempt to upgrade the version of the panel.
        var location = new PanelVersion(discovery.Version);
        // Only a newer protocol on the panel triggers the upgrade; equal or older versions leave
        // the stored configuration as is. The warning is sent before the upgrade starts, after the
        // database connection has been disposed.
        if (panel.Protocol < location.Protocol)
        {
            var problem = string.Format(CultureInfo.CurrentCulture, ResourceStrings.LocalizedText175(), panel, location);
            retry.Invoke(new WarningException(problem));
            new PanelManager(context).UpgradeDevice(discovery, panelId);
        }
    }

    int IPanelConnectionEvents.ReadConfigurationSetting(string symbol, int value)
    {
        // Retrieve the configuration value associated with a symbol.
        return value;
    }

    void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData data)
    {
        return;
    }
    bool IPanelConnectionEvents.CommonUsers()
    {
        return false;
    }

    string IPanelConnectionEvents.ReadConfigurationSetting(string symbol) { return null; }

    void IPanelConnectionEvents.AppLogInfo(string logstr)
    {
    }
}
