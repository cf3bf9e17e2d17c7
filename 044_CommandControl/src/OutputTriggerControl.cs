/*
 * Command control that switches or schedules output channels. BindHandler maps the chosen trigger
 * to the matching device call, and IteratedControl runs that call for each channel, starting from
 * the OC_Active state.
 */
using System;
using IXRIREL.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class OutputTriggerControl : IteratedControl<IControlOutputTrigger, OutputTrigger>
{
    internal OutputTriggerControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, OutputTrigger _item, int[] _items, EventHandler<EventUdDeviceControlProgressChangedParameters> _controlProgressChanged, EventHandler<EventUdDeviceLog> _deviceLog) : base(_failureLog, device, _cookie, _item, _items, _controlProgressChanged, _deviceLog, ControlMode2.Command, ControlState.OC_Active)
    {
    }

    /// <summary>
    /// Returns label text for the four triggers; any other value yields null.
    /// </summary>
    protected internal override string GetLabel(OutputTrigger _actionSelector)
    {
        switch (_actionSelector)
        {
            case OutputTrigger.Activate:
                return UiResources.ResourceText78();
            case OutputTrigger.Deactivate:
                return UiResources.ResourceText79();
            case OutputTrigger.SheduleActivate:
                return UiResources.ResourceText80();
            case OutputTrigger.SheduleDeactivate:
                return UiResources.ResourceText81();
            default:
                return null;
        }
    }

    /// <summary>
    /// Offers no status keys; callers receive null rather than an empty array.
    /// </summary>
    protected internal override string[] GetStatusKeys(OutputTrigger serviceCommand)
    {
        return null;
    }

    /// <summary>
    /// Runs from the base constructor, before this constructor's body. Each delegate fetches the
    /// device anew on every call. A trigger outside the four cases leaves ChannelAction unassigned.
    /// </summary>
    protected internal override void BindHandler(OutputTrigger command)
    {
        switch (command)
        {
            case OutputTrigger.Activate:
                ChannelAction = delegate (short data)
                {
                    GetDevice().Activate(data);
                };
                break;
            case OutputTrigger.Deactivate:
                ChannelAction = delegate (short data)
                {
                    GetDevice().Deactivate(data);
                };
                break;
            case OutputTrigger.SheduleActivate:
                ChannelAction = delegate (short data)
                {
                    GetDevice().SheduleActivate(data);
                };
                break;
            case OutputTrigger.SheduleDeactivate:
                ChannelAction = delegate (short data)
                {
                    GetDevice().SheduleDeactivate(data);
                };
                break;
        }
    }
}
