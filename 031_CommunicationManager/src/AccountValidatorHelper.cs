/*
 * Wraps an IUdAccountValidatorHelper resolved from the plugin context, forwarding every lookup and
 * update call to it unchanged, and adds two verify entry points that hand this wrapper to the
 * manager's plugin account validator. The validator then calls back through this object, so its
 * database queries reach the resolved helper while its Error calls go to the event log given to
 * the constructor. Both verify methods log any exception and return Fail_Unspecified, so callers
 * get a status instead of a throw.
 */
using System;

using ZalvaRel.IoC;
using ZalvaRel;
using UdPluginApi.Utilities;
using UdPluginApi;
using UdPluginApi.Plugin;
using RalroLin.Api;


internal sealed class AccountValidatorHelper : IUdAccountValidatorHelper
{
    private readonly IUdAccountValidatorHelper m_helper;
    private readonly IUdFailureLog m_failureLog;
    private readonly PluginData m_context;
    private readonly ILog m_eventLog;

    internal AccountValidatorHelper(IUdFailureLog failureLog, ILog eventLog, PluginData context)
    {
        // Resolved once here, whereas IUdManager is resolved anew inside each verify call.
        m_helper = context.Resolve<IUdAccountValidatorHelper>();
        m_failureLog = failureLog;
        m_context = context;
        m_eventLog = eventLog;
    }

    #region IUdAccountValidatorHelper Members

    /// <summary>
    /// These are explicit implementations, reachable only through an IUdAccountValidatorHelper
    /// reference, such as the one the validator gets from GetPluginAccountValidator(this).
    /// </summary>
    bool IUdAccountValidatorHelper.IsGuidInDB(Guid hardwareID)
    {
        return m_helper.IsGuidInDB(hardwareID);
    }

    bool IUdAccountValidatorHelper.IsAccountCodeInDB(string panelCode)
    {
        return m_helper.IsAccountCodeInDB(panelCode);
    }

    bool IUdAccountValidatorHelper.TryReadPanelCodeAndHardwareID(int panelId, out string panelCode, out Guid hardwareID)
    {
        return m_helper.TryReadPanelCodeAndHardwareID(panelId, out panelCode, out hardwareID);
    }

    Guid? IUdAccountValidatorHelper.GetHardwareIDByPanelCode(string panelCode)
    {
        return m_helper.GetHardwareIDByPanelCode(panelCode);
    }

    string IUdAccountValidatorHelper.GetPanelCodeByHardwareID(Guid hardwareId)
    {
        return m_helper.GetPanelCodeByHardwareID(hardwareId);
    }

    int? IUdAccountValidatorHelper.GetPanelId(Guid hardwareId)
    {
        return m_helper.GetPanelId(hardwareId);
    }

    int? IUdAccountValidatorHelper.GetPanelId(string panelCode)
    {
        return m_helper.GetPanelId(panelCode);
    }

    bool IUdAccountValidatorHelper.CheckPanelFirmware(int panelId, IUdDeviceInfo deviceInfo)
    {
        return m_helper.CheckPanelFirmware(panelId, deviceInfo);
    }

    string IUdAccountValidatorHelper.GetPanelName(int panelId)
    {
        return m_helper.GetPanelName(panelId);
    }

    void IUdAccountValidatorHelper.AdjustHwID(int panelId, Guid hardwareID)
    {
        m_helper.AdjustHwID(panelId, hardwareID);
    }

    void IUdAccountValidatorHelper.AdjustAccountCode(int panelId, string panelCode)
    {
        m_helper.AdjustAccountCode(panelId, panelCode);
    }

    void IUdAccountValidatorHelper.HardwareIDToDatabase(Guid hardwareId, string panelCode)
    {
        m_helper.HardwareIDToDatabase(hardwareId, panelCode);
    }

    /// <summary>
    /// string.Format runs before logging, so a format item without a matching argument throws
    /// FormatException from this call; objectIndex is attached to the logged event.
    /// </summary>
    void IUdAccountValidatorHelper.Error(int objectIndex, int eventID, string Fmt, object[] args)
    {
        m_eventLog.Add(new LogEvent(eventID, m_eventLog.DefaultComponent, UdLogSeverity.Error, string.Format(Fmt, args)) { ObjectIndex = objectIndex });
    }

    internal UdAccVerificationStatus VerifyOutPhysicalConnection2(int id, Guid hardwareId, IUdDeviceInfo deviceInfo)
    {
        try
        {
            // Resolving the manager and creating the validator both sit inside the try, so
            // failures there are reported the same way as failures during verification.
            return m_context.Resolve<IUdManager>().GetPluginAccountValidator(this).VerifyOutPhysicalConnection(id, hardwareId, deviceInfo);
        }
        catch (Exception e)
        {
            // Arguments and the full exception go to the failure log only when LogOn is set; the
            // event log always gets an error entry with a fixed id.
            if (m_failureLog.LogOn)
                m_failureLog.Write(string.Format("VerifyOutPhysicalConnection({0}, {1}, {2})\r\n{3}", id, hardwareId, deviceInfo, e));
            m_eventLog.Add(new LogEvent(983234, m_eventLog.DefaultComponent, UdLogSeverity.Error, e));
            return UdAccVerificationStatus.Fail_Unspecified;
        }
    }

    internal UdAccVerificationStatus VerifyInPhysicalConnection2(Guid hardwareId, IUdDeviceInfo deviceInfo, out string userLogin)
    {
        try
        {
            return m_context.Resolve<IUdManager>().GetPluginAccountValidator(this).VerifyInPhysicalConnection(hardwareId, deviceInfo, out userLogin);
        }
        catch (Exception e)
        {
            if (m_failureLog.LogOn)
                m_failureLog.Write(string.Format("VerifyInPhysicalConnection({0}, {1})\r\n{2}", hardwareId, deviceInfo, e));
            m_eventLog.Add(new LogEvent(983233, m_eventLog.DefaultComponent, UdLogSeverity.Error, e));
            // The out parameter must be assigned before returning, so a failure yields an empty
            // login alongside the status.
            userLogin = string.Empty;
            return UdAccVerificationStatus.Fail_Unspecified;
        }
    }
    #endregion
}
