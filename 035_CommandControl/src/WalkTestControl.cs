/*
 * Runs a walk test through IControlWalkTest, driven by device control states and one Start service
 * action. Activation adds zones when zone logic is bypassed, loads the walk list into the alarm
 * dictionary and view, and moves state from 0 to 1. Start then moves it to 2 and begins the walk.
 * Deactivation and completion read further device lists and update record states from them,
 * marking records Released or Simulation and sending the changed rows to the view. The alarm
 * dictionary is used without locks by these handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;

sealed class WalkTestControl : GenericControlBase<IControlWalkTest, AreaCommand, WalkMode, ControlEvent>
{
    /// <summary>
    /// Flags chosen at construction; NotDependZoneLogic and InverseTestPassed change behavior here.
    /// </summary>
    private readonly WalkOptions options;
    /// <summary>
    /// A copy of the areas, kept only when NotDependZoneLogic is set; the base then gets an empty
    /// area list, and the zones are added one by one at activation.
    /// </summary>
    private readonly int[] waitFor;

    /// <summary>
    /// One record per alarm kind from the walk list; Dictionary.Add throws if the same kind is
    /// listed twice.
    /// </summary>
    private readonly IDictionary<ControlAreaAlarm.Kind, AlarmRecord> alarms = new Dictionary<ControlAreaAlarm.Kind, AlarmRecord>();
    /// <summary>
    /// 0 before activation, 1 after activation, 2 once the walk has started.
    /// </summary>
    private int state;

    #region Protected

    /// <summary>
    /// The null argument means no progress handler; the device type is fixed like the area
    /// controls.
    /// </summary>
    internal WalkTestControl(IUdFailureLog failureLog, IActiveSystemControl enginesModel, int index, int[] area
        , EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged, WalkOptions options)
        : base(failureLog, enginesModel, index, AreaCommand.Walktest
        , (options & WalkOptions.NotDependZoneLogic) != 0 ? new int[0] : area, viewChanged, deviceLog, null, ControlMode.Area)
    {
        this.options = options;
        this.waitFor = (options & WalkOptions.NotDependZoneLogic) != 0 ? (int[])area.Clone() : null;
        Device = ZENBEZADevices.ASIK55;
    }

    /// <summary>
    /// Only Start is handled; all other service actions are ignored.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        if (action == ServiceActions.Start)
            Start(this, EventArgs.Empty);
    }

    protected internal override void OnControlState(ControlState state)
    {
        switch (state)
        {
            case ControlState.Activate:
                PhysicalActivate(); break;
            case ControlState.Deactivate:
                PhysicalDeactivate(); break;
            case ControlState.Complete:
                PhysicalComplete(); break;
        }
    }

    /// <summary>
    /// A failed Deactivate still releases alarms but sends no walk mode or stopped code.
    /// </summary>
    protected internal override void OnControlStateFailed(ControlState state)
    {
        switch (state)
        {
            case ControlState.Deactivate:
                PhysicalAbort();
                break;
        }
    }

    #endregion Protected

    #region Private

    private void PhysicalDeactivate()
    {
        SendWalkMode(false);
        SendViewCode(ControlEvent.Stopped);
        ReleaseAlarms();
    }

    private void SendWalkMode(bool active)
    {
        SendViewAction(active ? WalkMode.Active : WalkMode.Inactive);
    }

    private void PhysicalComplete()
    {
        PhysicalFinal();

        PhysicalPostAction();
        CompleteOperation();
        ReportViewChange(ControlViewAction.Enabled);
    }

    /// <summary>
    /// The result of RunGuarded is ignored, so an area that did not run is not retried. An
    /// exception stops the remaining areas.
    /// </summary>
    private void PhysicalPreStart()
    {
        if ((options & WalkOptions.NotDependZoneLogic) != 0)
        {
            int[] areaList = waitFor;
            for (int i = 0; i < areaList.Length; i++)
            {
                int areaNumber = areaList[i];
                try
                {
                    RunGuarded(() => GetControl().AddZone(areaNumber));
                }
                catch (Exception)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clears the view and the dictionary, then reads the walk list, passing true only on the first
    /// call, until it returns null. Each entry becomes a record and is sent to the view. A false
    /// RunGuarded or an exception ends the list early.
    /// </summary>
    private void PhysicalDetailedStart()
    {
        ReportViewChange(ControlViewAction.Clear);
        alarms.Clear();
        bool leading = true;
        ControlAreaAlarm areasAlarms = null;
        Action function = () => areasAlarms = GetControl().GetWalkList(leading);
        do
        {
            try
            {
                if (!RunGuarded(function))
                    break;
            }
            catch (Exception)
            {
                break;
            }
            if (areasAlarms == null)
                break; //ok
            leading = false;
            AlarmRecord areasInfo = new AlarmRecord(areasAlarms.Key.ObjectNumber, areasAlarms.Key.EventType, areasAlarms.Key.ToString(GetControl()));
            alarms.Add(areasAlarms.Key, areasInfo);
            SendAlarm(areasInfo.ObjectNumber, areasAlarms.Key.EventType, areasInfo);
        } while (true);
    }

    /// <summary>
    /// The payload order is object number, event type, record text, record state.
    /// </summary>
    private void SendAlarm(short objectNumber, EventType eventType, AlarmRecord record)
    {
        SendViewUpdate(new object[] { objectNumber, (int)eventType, record.ToString(), (int)record.GetState() });
    }

    /// <summary>
    /// The compare-and-swap moves only from 0 to 1, but the active mode and Activated code are sent
    /// even when the state was already past 0.
    /// </summary>
    private void PhysicalActivate()
    {
        PhysicalPreStart();

        PhysicalDetailedStart();

        Interlocked.CompareExchange(ref state, 1, 0);
        SendWalkMode(true);
        SendViewCode(ControlEvent.Activated);
    }

    /// <summary>
    /// Runs only from state 1, so Start before activation or a repeated Start does nothing. Errors
    /// from the walk start are swallowed.
    /// </summary>
    private void Start(object sender, EventArgs e)
    {
        if (Interlocked.CompareExchange(ref state, 2, 1) == 1)
        {
            SendWalkMode(true);
            SendViewCode(ControlEvent.Started);
            try
            {
                RunGuarded(PhysicalStart);
            }
            catch (Exception)
            {
            }
        }
    }

    private void PhysicalAbort()
    {
        ReleaseAlarms();
    }

    /// <summary>
    /// Sends again each record that PhysicalFinal marked Simulation.
    /// </summary>
    private void PhysicalPostAction()
    {
        foreach (KeyValuePair<ControlAreaAlarm.Kind, AlarmRecord> postBootReport in alarms)
        {
            if (postBootReport.Value.GetState() == AlarmStatus.Simulation)
                SendAlarm(postBootReport.Key.ObjectNumber, postBootReport.Key.EventType, postBootReport.Value);
        }
    }

    /// <summary>
    /// Marks every record that appears in the walk result as Simulation; kinds not in the
    /// dictionary are ignored. Records still Incipient then become Released and are sent. A false
    /// RunGuarded or an exception returns before that pass; a null result leads into it.
    /// </summary>
    private void PhysicalFinal()
    {
        bool first = true;
        ControlAreaAlarm arguments = null;
        Action function = () => arguments = GetControl().GetWalkResult(first);
        do
        {
            try
            {
                if (!RunGuarded(function))
                    return;
            }
            catch (Exception)
            {
                return;
            }
            if (arguments == null)
                break;
            AlarmRecord info = null;
            first = false;
            bool succeed = alarms.TryGetValue(arguments.Key, out info);
            if (succeed)
                info.SetState(AlarmStatus.Simulation);
        } while (true);
        foreach (KeyValuePair<ControlAreaAlarm.Kind, AlarmRecord> fuchAlarm in alarms)
        {
            if (fuchAlarm.Value.GetState() == AlarmStatus.Incipient)
            {
                fuchAlarm.Value.SetState(AlarmStatus.Released);
                SendAlarm(fuchAlarm.Value.ObjectNumber, fuchAlarm.Key.EventType, fuchAlarm.Value);
            }
        }
    }

    /// <summary>
    /// Reads the walk events and releases each known record that is still Incipient; other states
    /// and unknown kinds are left alone.
    /// </summary>
    private void ReleaseAlarms()
    {
        bool first = true;
        ControlAreaAlarm arguments = null;
        Action function = () => arguments = GetControl().GetWalkEvent(first);
        do
        {
            try
            {
                if (!RunGuarded(function))
                    break;
            }
            catch (Exception)
            {
                break;
            }
            if (arguments == null)
                break;
            AlarmRecord info = null;
            first = false;
            if (alarms.TryGetValue(arguments.Key, out info))
            {
                if (info.GetState() == AlarmStatus.Incipient)
                {
                    info.SetState(AlarmStatus.Released);
                    SendAlarm(info.ObjectNumber, arguments.Key.EventType, info);
                }
            }
        } while (true);
    }

    /// <summary>
    /// The InverseTestPassed option decides the flag passed to StartWalk.
    /// </summary>
    private void PhysicalStart()
    {
        GetControl().StartWalk((options & WalkOptions.InverseTestPassed) != 0);
    }

    #endregion Private
}
