/*
 * Turns plugin context log calls into LogEvent records on an ILog, stamping each with a fixed
 * operation id, the device identifier and description from the context info, and the user name.
 * When auditing is off, calls are dropped.
 */
using System;
using System.Runtime.CompilerServices;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework.Context;

internal sealed class ContextLogAdapter : IUdContextLog
{
    private readonly bool audit;
    private readonly ILog log;
    private readonly Guid opId;
    private readonly IUdContextInfo pluginInfo;
    private readonly string user;

    private ContextLogAdapter(bool auditEnabled, ILog targetLog, Guid operationId, IUdContextInfo contextInfo, string userName)
    {
        this.audit = auditEnabled;
        this.log = targetLog;
        this.opId = operationId;
        this.pluginInfo = contextInfo;
        this.user = userName;
    }

    void IUdContextLog.Log(UdLogSeverity severity, int code, string message)
    {
        // The flag is fixed per instance, so a non-audit adapter discards every message whatever
        // its severity or code.
        if (this.audit)
        {
            this.log.Add(new LogEvent(code, this.opId, severity, message) { 
                ObjectIndex = this.pluginInfo.DeviceIdentifier,
                ObjectName = this.pluginInfo.GetDeviceDescription(false),
                Operator = this.user
            });
        }
    }
}
