using Ace;
using Ace.Ats;
using ATS1000APlugin;
using IXRIREL.CommandControl;
using IXRIREL.ConfigurationControl;
using IXRIREL.Config;
using IXRIREL.Log;
using IXRIREL.Panel.Connection;
using IXRIREL.Panel.Connection.Synchronization;
using IXRIREL.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using WarningException = System.ComponentModel.WarningException;

/// <summary>
/// The two background handlers ILogSink.Reset and ILogSink.Append(string) start (they were not in
/// the tree): each commits the connection through ApplyConnectionParameters or
/// ApplyConnectionParametersAndRecordIdentifier, then, as the other handlers, warns on failure and
/// always returns to Connected and ends the progress.
/// </summary>
internal sealed partial class PanelDevicePlugin
{
    /// <summary>
    /// The panel's key is changed first (the connection's master-key change, with the keys of lines 2
    /// and 3 the key is made of, as BraleNix's device changes it); once the panel has taken it, the
    /// keys go to connection lines 2, 3 and 4, as ILogSink.Flush maps them.
    /// </summary>
    private void ApplyMasterKeys(string[] keys)
    {
        try
        {
            ConfigurationParameters parameters = new ConfigurationParameters(ServiceProviderExtensions.Resolve<IUdConnection>(this.GetContext()).Parameters);
            parameters.ConnectionLine2(keys[0]);
            parameters.ConnectionLine3(keys[1]);
            parameters.ConnectionLine4(keys[2]);
            parameters.DeviceIdentifier = GetDeviceIdentifier();
            panelConnection.ChangeMasterEncryptionKey(this, () => ApplyConnectionParameters(parameters), keys[0], keys[1]);
        }
        catch (Exception exception)
        {
            HandleApplyFailure("ILogSink.Reset", exception);
        }
        finally
        {
            UpdateDeviceStateLocal(UdDeviceState.Connected);
            ((IUdProgressIndicator)this).Finish();
        }
    }

    /// <summary>
    /// The panel-code change (command 11, with the connection string AdjustPanelCode passes): the
    /// string's account code (line 4) goes to the panel first (the connection's account-code change,
    /// as BraleNix's device changes it); once the panel has taken it, the string's parameters are
    /// stored and the account code becomes the identifier.
    /// </summary>
    private void ApplyCustomIdentifier(string customIdentifier)
    {
        try
        {
            ConfigurationParameters parameters = new ConfigurationParameters(customIdentifier);
            parameters.DeviceIdentifier = GetDeviceIdentifier();
            string accountCode = parameters.ConnectionLine4();
            panelConnection.ChangeAccountCode(this, () => ApplyConnectionParametersAndRecordIdentifier(parameters, accountCode), accountCode);
        }
        catch (Exception exception)
        {
            HandleApplyFailure("ILogSink.AppendCustomIdentifier", exception);
        }
        finally
        {
            UpdateDeviceStateLocal(UdDeviceState.Connected);
            ((IUdProgressIndicator)this).Finish();
        }
    }

    private void HandleApplyFailure(string name, Exception exception)
    {
        ((IUdProgressIndicator)this).Warn(ResourceStrings.GetResourceText79(), exception);
        if (FailureLog.LogOn)
        {
            this.FailureLog.Write(string.Format("{0} {1}", name, exception));
        }
        this.Log.Log(UdLogSeverity.Error, 0x00b70600, exception.Message);
    }
}
