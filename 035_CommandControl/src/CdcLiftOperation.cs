using System;
using UdPluginApi.Data;
using UdPluginApi.Utilities;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

/// <summary>
/// Runs the lift enable or disable command against the given doors, reporting progress and log
/// events through the supplied handlers.
/// </summary>
internal sealed class CdcLiftOperation : IndexedProgressControl<IControlCDCLift, CDCLiftCommand>
{
    private readonly object[] _arrParams;

    internal CdcLiftOperation(IUdFailureLog failureLog, IActiveSystemControl activeControls, int nDevId,
        CDCLiftCommand eCommand
        , int[] aDoors, EventHandler<UdPluginApi.Events.EventUdDeviceControlProgressChangedParameters> p
        , EventHandler<UdPluginApi.Events.EventUdDeviceLog> l, object[] arrParams)
        : base(failureLog, activeControls, nDevId, eCommand, aDoors, p, l, ControlMode.Control,
            ControlState.DispatchCommand)
    {
        _arrParams = arrParams;

    }

    /// <summary>
    /// Returns null for any command other than Enable or Disable.
    /// </summary>
    protected internal override string GetDescription(CDCLiftCommand eCommand)
    {
        switch (eCommand)
        {
            case CDCLiftCommand.Disable:
                return LocalizedStrings.GetResourceText059();
            case CDCLiftCommand.Enable:
                return LocalizedStrings.GetResourceText060();
        }

        return null;
    }

    protected internal override string[] GetArguments(CDCLiftCommand eCommand)
    {
        switch (eCommand)
        {
            case CDCLiftCommand.Disable:
            case CDCLiftCommand.Enable:
                {
                    // Both commands send the same single argument; only the bound action differs.
                    return new[] { ResourceDecoder.GetString(1698622584) };
                }
        }

        return null;
    }

    /// <summary>
    /// Other command values leave alarmIdSink unchanged.
    /// </summary>
    protected internal override void BindActions(CDCLiftCommand eCommand)
    {
        switch (eCommand)
        {
            case CDCLiftCommand.Disable:
                alarmIdSink = DisableBacklight;
                break;
            case CDCLiftCommand.Enable:
                alarmIdSink = EnableBacklight;
                break;
        }
    }

    private void DisableBacklight(short shDevId) => this.GetControl().Disable(shDevId);

    private void EnableBacklight(short shDevId) => this.GetControl().Enable(shDevId);
}
