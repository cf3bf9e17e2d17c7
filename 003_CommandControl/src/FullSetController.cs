// The full set of areas (the device's arm all, AreaCommand.SchedulerArm), which no part of BraleNix holds:
// written after PartSetController on the same set handler (CommandHandlerBase), over the panel's full-set
// control and its states (FC_*), as ZENBEZA's AreaSetController (035) sets areas beside its part set.
using System;
using BraleNix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using AreaCommand = BraleNix.CommandControl.AreaCommand;

internal sealed class FullSetController : CommandHandlerBase<IControlFullSetArea>
{
    internal FullSetController(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int deviceId, int[] areas, EventHandler<EventUdDeviceLog> onStateChanged, EventHandler<EventUdDeviceControlViewChangedParameters> onUpdated, AreaCommand command)
        : base(failureLog, activeSystem, deviceId, command, areas, onStateChanged, onUpdated, null)
    {
    }

    protected internal override void ApplyPartSetState(ControlState state)
    {
        switch (state)
        {
            case ControlState.FC_Set: OnClosed(); break;
            case ControlState.FC_Faults: OnAreasClosed(false); break;
            case ControlState.FC_ActiveStates: OnAreasEntryDelayStarted(false); break;
            case ControlState.FC_Inhibited: OnAreasOpen(false); break;
            case ControlState.FC_Setting: OnAreasExitDelayStarted(); break;
        }
    }

    protected internal override void ApplyPartSetChange(ControlState state)
    {
        switch (state)
        {
            case ControlState.FC_Faults: OnAreasClosed(true); break;
            case ControlState.FC_ActiveStates: OnAreasEntryDelayStarted(true); break;
            case ControlState.FC_Inhibited: OnAreasOpen(true); break;
        }
    }
}
