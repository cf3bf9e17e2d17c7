using System;
using Ace.Communication;
using RalroLin.Api;
using UdPluginApi;

internal sealed partial class ConnectionFactory
{
    /// <summary>
    /// Modem echo and line changes go to the service log when relay logging is switched on.
    /// </summary>
    private void OnModemEvent(object sender, ModemEchoEventArgs e)
    {
        if (this.uhssettings.IsIgnoreCaseEnabled()) this.logs.Add(new LogEvent(38408464, this.logs.DefaultComponent, UdLogSeverity.Info, e.Echo));
    }

    private void OnModemEvent(object sender, ModemLineEventArgs e)
    {
        if (this.uhssettings.IsIgnoreCaseEnabled()) this.logs.Add(new LogEvent(38408465, this.logs.DefaultComponent, UdLogSeverity.Info, e.DataMode.ToString()));
    }
}
