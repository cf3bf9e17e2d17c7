/*
 * Base for controls that apply one per-channel action to a list of channel numbers. The subclass
 * picks ChannelAction in BindHandler, which the constructor calls. Entering a state runs that
 * action for each channel, reports progress, and then closes the control.
 */
using System;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal abstract class IteratedControl<T0, T1> : ControlBase<T0, T1> where T0 : IControlGeneric where T1 : struct
{
    protected Action<short> ChannelAction;

    protected int[] Channels;

    protected ControlState State;

    internal IteratedControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, T1 _item, int[] _items, EventHandler<EventUdDeviceControlProgressChangedParameters> _controlProgressChanged, EventHandler<EventUdDeviceLog> _deviceLog, ControlMode2 _controlType, ControlState _state) : base(_failureLog, device, _cookie, _item, _items, _controlProgressChanged, _deviceLog, null, _controlType)
    {
        // Copied, so later changes to the caller's array do not alter the iteration.
        Channels = (int[])_items.Clone();
        State = _state;
        BindHandler(_item);
    }

    /// <summary>
    /// Channels outside 0 to 32766 are skipped without a progress report. A false TryExecute or an
    /// exception stops the loop early; either way, 100 percent and UnsafeClose follow. Progress is
    /// computed from the index before the step: with 4 channels it reports 0, 25, 50 and 75, then
    /// 100. An empty list skips the loop, so no division by zero occurs.
    /// </summary>
    protected internal override void OnStateEntered(ControlState controlState)
    {
        // One step object and one delegate are reused; only ChannelId changes between iterations.
        ChannelStep step = new ChannelStep();
        step.Owner = this;
        step.ChannelId = 0;
        Action action = step.InvokeStep;
        for (int i = 0; i < Channels.Length; i++)
        {
            int channel = Channels[i];
            if (channel >= 0 && channel < short.MaxValue)
            {
                step.ChannelId = (short)channel;
                try
                {
                    if (!TryExecute(action))
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    break;
                }

                ReportProgress(i * 100 / Channels.Length, string.Empty, UdLogSeverity.None);
            }
        }

        ReportProgress(100, string.Empty, UdLogSeverity.None);
        UnsafeClose();
    }

    protected internal override void OnStateConfirmed(ControlState controlState)
    {
    }

    private sealed class ChannelStep
    {
        public IteratedControl<T0, T1> Owner;

        public short ChannelId;

        internal void InvokeStep()
        {
            Owner.ChannelAction(ChannelId);
        }
    }
}
