using System;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities;
using ZENBEZA.CommandControl;

/// <summary>
/// Part-set area control: passes the part-set steps to the shared area handlers. The true argument
/// marks a failed step.
/// </summary>
internal sealed class PartSetAreaControl : AreaControlBase<IControlPartSetArea>
{
    internal PartSetAreaControl(IUdFailureLog failureLog, IActiveSystemControl systemControl, int id, int[] areaIds, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewChangedHandler) : base(failureLog, systemControl, id, AreaCommand.Partset1, areaIds, logHandler, viewChangedHandler, null)
    {
    }

    protected internal override void OnControlState(ControlState state)
    {
        switch (state)
        {
            case ControlState.PartsetBlocking:
                this.SetAreasBlocking();
                return;
            case ControlState.PartsetGetting:
                this.HandlePartsetGetting(false);
                return;
            case ControlState.PartsetSetting:
                this.HandlePartsetSetting(false);
                return;
            case ControlState.PartsetSet:
                this.HandlePartsetSet(false);
                return;
            case ControlState.PartsetReset:
                // Reset has no failure case below, so a failed reset is ignored.
                this.Reset();
                return;
            default:
                return;
        }
    }

    protected internal override void OnControlStateFailed(ControlState state)
    {
        switch (state)
        {
            case ControlState.PartsetGetting:
                this.HandlePartsetGetting(true);
                return;
            case ControlState.PartsetSetting:
                this.HandlePartsetSetting(true);
                return;
            case ControlState.PartsetSet:
                this.HandlePartsetSet(true);
                return;
            default:
                return;
        }
    }
}
