using System;

using UdPluginApi.Events;
using BraleNix.Utilities;
using AreaCommand = BraleNix.CommandControl.AreaCommand;
using UdPluginApi.Utilities;

/// <summary>
/// 
/// </summary>
internal sealed class PartSetController : CommandHandlerBase<IControlPartSetArea>
{
    /// <summary>
    /// 
    /// </summary>
    /// <param name="failureLog"></param>
    /// <param name="activeSystem"></param>
    /// <param name="deviceId"></param>
    /// <param name="areas"></param>
    /// <param name="onPartSetAreaStateChanged"></param>
    /// <param name="onPartSetAreaUpdated"></param>
    internal PartSetController(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int deviceId, int[] areas, EventHandler<EventUdDeviceLog> onPartSetAreaStateChanged, EventHandler<EventUdDeviceControlViewChangedParameters> onPartSetAreaUpdated)
        : base(failureLog, activeSystem, deviceId, AreaCommand.Partset1, areas, onPartSetAreaStateChanged, onPartSetAreaUpdated, null)
    {
    }

    protected internal override void ApplyPartSetState(ControlState state)
    {
        switch (state)
        {
            case ControlState.Closed: OnClosed(); break;

            case ControlState.AreasClosed: OnAreasClosed(false); break;
            case ControlState.AreasEntryDelayStarted: OnAreasEntryDelayStarted(false); break;
            case ControlState.AreasOpen: OnAreasOpen(false); break;
            // Exit delay applies only as a restored state; ApplyPartSetChange ignores it.
            case ControlState.AreasExitDelayStarted: OnAreasExitDelayStarted(); break;
        }
    }

    /// <summary>
    /// Closed and exit delay are not handled as live changes.
    /// </summary>
    protected internal override void ApplyPartSetChange(ControlState state)
    {
        switch (state)
        {
            case ControlState.AreasClosed: OnAreasClosed(true); break;
            case ControlState.AreasEntryDelayStarted: OnAreasEntryDelayStarted(true); break;
            case ControlState.AreasOpen: OnAreasOpen(true); break;
        }
    }
}
