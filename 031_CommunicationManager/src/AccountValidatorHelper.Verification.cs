/*
 * Exposes an account-validation helper whose two verify methods resolve the plugin's manager on
 * each call, get the plugin account validator for this instance, and forward the
 * physical-connection check to it. Any exception from that chain is turned into an Error status.
 * The exception is written to the failure log when that log is switched on, and is always added to
 * the event log. The explicit interface members hand each lookup and database update to a second
 * helper, which is resolved once from the plugin at construction. Only Error is handled locally,
 * by writing an error event.
 */
using System;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

internal sealed class AccountValidatorHelper : IUdAccountValidatorHelper
{
    private readonly IUdFailureLog _failureLog;
    private readonly ILog _log;
    /// <summary>
    /// Resolved once in the constructor and then used by every forwarding interface member, whereas
    /// the verify methods resolve the manager again on every call.
    /// </summary>
    private readonly IUdAccountValidatorHelper _helper;
    private readonly PluginData _plugin;

    internal AccountValidatorHelper(IUdFailureLog failureLog, ILog log, PluginData plugin)
    {
        _failureLog = failureLog;
        _log = log;
        _helper = ServiceProviderExtensions.Resolve<IUdAccountValidatorHelper>(plugin);
        _plugin = plugin;
    }

    internal UdAccVerificationStatus VerifyOutPhysicalConnection2(int panelId, Guid hardwareId, IUdDeviceInfo deviceInfo)
    {
        try
        {
            // Resolving the manager, getting the validator and verifying all sit inside the try,
            // so a failure in any of the three steps ends in the Error status below instead of
            // reaching the caller.
            return ServiceProviderExtensions.Resolve<IUdManager>(_plugin)
                .GetPluginAccountValidator(this)
                .VerifyOutPhysicalConnection(panelId, hardwareId, deviceInfo);
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                // The failure log is written only when its LogOn flag is set, while the event log
                // entry below is added in every failure case.
                _failureLog.Write(string.Format(ResourceStrings.GetString(423578158), panelId, hardwareId, deviceInfo, ex));
            }

            _log.Add(new LogEvent(983234, _log.DefaultComponent, UdLogSeverity.Error, ex));
            return UdAccVerificationStatus.Error;
        }
    }

    internal UdAccVerificationStatus VerifyInPhysicalConnection2(Guid hardwareId, IUdDeviceInfo deviceInfo, out string accountCode)
    {
        try
        {
            return ServiceProviderExtensions.Resolve<IUdManager>(_plugin)
                .GetPluginAccountValidator(this)
                .VerifyInPhysicalConnection(hardwareId, deviceInfo, out accountCode);
        }
        catch (Exception ex)
        {
            if (_failureLog.LogOn)
            {
                _failureLog.Write(string.Format(ResourceStrings.GetString(423578188), hardwareId, deviceInfo, ex));
            }

            _log.Add(new LogEvent(983233, _log.DefaultComponent, UdLogSeverity.Error, ex));
            // An out parameter must be assigned on every path, so a failed verification reports an
            // empty account code alongside the Error status.
            accountCode = string.Empty;
            return UdAccVerificationStatus.Error;
        }
    }

    bool IUdAccountValidatorHelper.IsGuidInDB(Guid hardwareId)
    {
        return _helper.IsGuidInDB(hardwareId);
    }

    bool IUdAccountValidatorHelper.IsAccountCodeInDB(string accountCode)
    {
        return _helper.IsAccountCodeInDB(accountCode);
    }

    bool IUdAccountValidatorHelper.TryReadPanelCodeAndHardwareID(int panelId, out string panelCode, out Guid hardwareId)
    {
        return _helper.TryReadPanelCodeAndHardwareID(panelId, out panelCode, out hardwareId);
    }

    Guid? IUdAccountValidatorHelper.GetHardwareIDByPanelCode(string panelCode)
    {
        return _helper.GetHardwareIDByPanelCode(panelCode);
    }

    string IUdAccountValidatorHelper.GetPanelCodeByHardwareID(Guid hardwareId)
    {
        return _helper.GetPanelCodeByHardwareID(hardwareId);
    }

    int? IUdAccountValidatorHelper.GetPanelId(Guid hardwareId)
    {
        return _helper.GetPanelId(hardwareId);
    }

    int? IUdAccountValidatorHelper.GetPanelId(string panelCode)
    {
        return _helper.GetPanelId(panelCode);
    }

    bool IUdAccountValidatorHelper.CheckPanelFirmware(int panelId, IUdDeviceInfo deviceInfo)
    {
        return _helper.CheckPanelFirmware(panelId, deviceInfo);
    }

    string IUdAccountValidatorHelper.GetPanelName(int panelId)
    {
        return _helper.GetPanelName(panelId);
    }

    void IUdAccountValidatorHelper.AdjustHwID(int panelId, Guid hardwareId)
    {
        _helper.AdjustHwID(panelId, hardwareId);
    }

    void IUdAccountValidatorHelper.AdjustAccountCode(int panelId, string accountCode)
    {
        _helper.AdjustAccountCode(panelId, accountCode);
    }

    void IUdAccountValidatorHelper.HardwareIDToDatabase(Guid hardwareId, string accountCode)
    {
        _helper.HardwareIDToDatabase(hardwareId, accountCode);
    }

    void IUdAccountValidatorHelper.Error(int objectIndex, int eventId, string format, object[] args)
    {
        // format is expanded with args before logging, so a format that refers to more arguments
        // than were supplied throws FormatException here; the object initializer tags the event
        // with objectIndex.
        _log.Add(new LogEvent(eventId, _log.DefaultComponent, UdLogSeverity.Error, string.Format(format, args)) { ObjectIndex = objectIndex });
    }
}
