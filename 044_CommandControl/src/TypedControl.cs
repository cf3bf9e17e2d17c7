/*
 * Base for controls that report to the view with two more enum types beside the command type T1: a
 * mode (T2) and a result (T3). It supplies empty defaults for the base hooks. Its helpers wrap
 * payloads in a view change event tagged with the channel id, the device kind and the current
 * action, and each helper uses its own ControlViewAction kind.
 */
using System;
using IXRIREL.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal abstract class TypedControl<T0, T1, T2, T3> : ControlBase<T0, T1> where T0 : IControlGeneric where T1 : struct where T2 : struct where T3 : struct
{
    /// <summary>
    /// Copy of the items taken at construction.
    /// </summary>
    protected int[] ChannelIds;

    /// <summary>
    /// Entry point for service actions; each subclass decides which actions it handles.
    /// </summary>
    protected internal abstract void HandleServiceAction(IXRIREL.CommandControl.ServiceActions action, params object[] argument);

    internal TypedControl(IUdFailureLog _failureLog, IActiveSystemControl device, int _cookie, T1 _item, int[] _items, EventHandler<EventUdDeviceControlViewChangedParameters> _viewChanged, EventHandler<EventUdDeviceLog> _deviceLog, EventHandler<EventUdDeviceControlProgressChangedParameters> _controlProgressChanged, ControlMode2 _controlType) : base(_failureLog, device, _cookie, _item, _items, _controlProgressChanged, _deviceLog, _viewChanged, _controlType)
    {
        ChannelIds = (int[])_items.Clone();
    }

    protected internal override string GetLabel(T1 _actionSelector)
    {
        return string.Empty;
    }

    protected internal override string[] GetStatusKeys(T1 serviceCommand)
    {
        return new string[0];
    }

    protected internal override void BindHandler(T1 command)
    {
    }

    protected internal override void OnStateEntered(ControlState controlState)
    {
    }

    protected internal override void OnStateConfirmed(ControlState controlState)
    {
    }

    /// <summary>
    /// Sends the raw bytes as a TestComplete message, passing the index twice. Logging happens only
    /// when a subscriber exists.
    /// </summary>
    protected void SendBinaryView(short _index, byte[] _data)
    {
        if (ViewChanged != null)
        {
            ViewLog(ManifestStringTable.ResolveString(-1378802501), Array.Empty<object>());
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), ControlViewAction.TestComplete, _index, null, _index, _data));
        }
    }

    /// <summary>
    /// Follows the same pattern as SendBinaryView, but carries the argument array as an
    /// OperationComplete message.
    /// </summary>
    protected void SendParameterView(short _index, params object[] _args)
    {
        if (ViewChanged != null)
        {
            ViewLog(ManifestStringTable.ResolveString(-1378802529), _args);
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), ControlViewAction.OperationComplete, _index, _args, _index));
        }
    }

    /// <summary>
    /// Sends an array payload at index 0 as SecondsValueArray. AreaControl uses it for alarm rows
    /// and TestCallControl for test state rows.
    /// </summary>
    protected void SendView(object[] _args)
    {
        if (ViewChanged != null)
        {
            ViewLog(ManifestStringTable.ResolveString(-1378802529), _args);
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), ControlViewAction.SecondsValueArray, 0, _args));
        }
    }

    /// <summary>
    /// Logs the mode even with no subscriber, then sends it as an int in a DelayValue message. The
    /// (int)(object) cast unboxes the enum, which works only when T2's underlying type is int and
    /// throws InvalidCastException otherwise. The same rule applies to the current action here and
    /// in the other helpers.
    /// </summary>
    protected void SendModeView(T2 state)
    {
        ViewLog(ManifestStringTable.ResolveString(-1378802305), new object[] { state });
        if (ViewChanged != null)
        {
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), ControlViewAction.DelayValue, 0, new object[1]
            {
                (int)(object)state
            }));
        }
    }

    /// <summary>
    /// Logged even without a subscriber. The result value travels as the numeric argument of a
    /// message with view action 0.
    /// </summary>
    protected void SendResultView(T3 state)
    {
        ViewLog(ManifestStringTable.ResolveString(-1378802337), new object[] { state });
        if (ViewChanged != null)
        {
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), (ControlViewAction)0, (int)(object)state));
        }
    }

    /// <summary>
    /// Id withdrawal message with view action 9, carrying the id as its only payload item.
    /// </summary>
    protected void SendIdView(short _item)
    {
        ViewLog(ManifestStringTable.ResolveString(-1378802371), new object[] { _item });
        if (ViewChanged != null)
        {
            ViewChanged(this, new EventUdDeviceControlViewChangedParameters(chId, (int)ATSDevice, (int)(object)GetCurrentAction(), (ControlViewAction)9, 0, new object[1]
            {
                _item
            }));
        }
    }

    /// <summary>
    /// Writes the text to the log with no format arguments.
    /// </summary>
    protected void SendText(string _log)
    {
        WriteLog(_log, Array.Empty<object>());
    }
}
