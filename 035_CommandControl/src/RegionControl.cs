/*
 * Reads and changes the region of the systems in view, in deferred mode. When the control reaches
 * the state numbered 0xf00, Initialize runs on a worker thread, sends the available regions and,
 * for a single system, its current region, then marks the view ready and enabled. A later Start
 * applies the chosen region on the UI thread from another worker, and the interlock field keeps
 * filling and applying from overlapping or repeating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using ZalvaRel;

internal sealed partial class RegionControl :
    GenericControlBase<IControlUser, DeviceKind, ControlMode2, ViewState>
{
    /// <summary>
    /// Interlock states: 0 new, 1 filling, 2 ready, 3 applying. CompareExchange only moves forward,
    /// except that a failed apply returns 3 to 2, so Initialize fills at most once, and
    /// ReadParameters completes at most once and only after state 2.
    /// </summary>
    private int interlock;

    internal RegionControl(UdPluginApi.Utilities.IUdFailureLog log, IActiveSystemControl activeSystemControl, int deviceId,
                           int[] systemIds, EventHandler<UdPluginApi.Events.EventUdDeviceLog> onEventDeviceLog,
                           EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> onDeviceControlViewChanged) :
        base(log,
             activeSystemControl,
             deviceId,
             DeviceKind.Region,
             systemIds,
             onDeviceControlViewChanged,
             onEventDeviceLog,
             null,
             ControlMode.Deferred)
    {
        Device = ZENBEZADevices.User;
    }

    /// <summary>
    /// Only the Region kind gets an argument; every other kind gets an empty array.
    /// </summary>
    protected internal override string[] GetArguments(DeviceKind deviceKind)
    {
        if (deviceKind == DeviceKind.Region)
        {
            return new[]
                   {
                           ResourceDecoder.GetString(1698606464)
                   };
        }

        return new string[0];
    }

    protected internal override void HandleServiceAction(ServiceActions serviceAction, params object[] args)
    {
        if (serviceAction == ServiceActions.Start)
        {
            // Returns before the region is applied, since ReadParameters runs on a worker thread.
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), nameof(ReadParameters), new WaitCallback(state => ReadParameters(args)), null);
        }
    }

    protected internal override void OnControlState(ControlState controlState)
    {
        // Only this numeric state starts initialization; others are ignored.
        if ((int) controlState == 0xf00)
        {
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), nameof(Initialize), new WaitCallback(Initialize), null);
        }
    }

    protected internal override void OnControlStateFailed(ControlState controlState)
    {
    }

    private void Initialize()
    {
        if (Interlocked.CompareExchange(ref interlock, 1, 0) == 0)
        {
            FillAvailableRegions();
            FillRegion();

            // The state reaches 2 before Ready and Enabled are sent, so a Start prompted by the
            // enabled view already passes the check in ReadParameters.
            Interlocked.CompareExchange(ref interlock, 2, 1);

            SendViewCode(ViewState.Ready);
            SendViewAction(ControlMode2.Enabled);
        }
    }

    /// <summary>
    /// Payload: 0, the region count, then key and value per region. Example: regions (1,"A") and
    /// (2,"B") give [0, 2, 1, "A", 2, "B"], length 2 + 2 + 2.
    /// </summary>
    private void FillAvailableRegions()
    {
        KeyValuePair<int, string>[] allRegions = GetControl().GetAvailableRegions();
        int length = allRegions.Length;
        object[] parameters = new object[length + length + 2];

        parameters[0] = 0;
        parameters[1] = length;

        for (int i = 0; i < length; i++)
        {
            parameters[i + i + 2] = allRegions[i].Key;
            parameters[i + i + 3] = allRegions[i].Value;
        }

        SendViewUpdate(parameters);
    }

    private void FillRegion()
    {
        // Sent only for exactly one system in view; the update is 1, the system id and the region,
        // which may be null.
        if (viewIds.Length != 1)
        {
            return;
        }

        try
        {
            int systemId = viewIds[0];
            int? region = GetControl().GetRegion(systemId);

            SendViewUpdate(1, systemId, region);
        }
        catch (Exception ex)
        {
            // Errors are only logged, so Initialize still goes on to mark the view ready.
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(String.Format(ResourceDecoder.GetString(1698606588), ex));
            }
        }
    }

    private void ReadParameters(object[] args)
    {
        // Runs only from state 2. A repeated Start, or one before initialization, does nothing,
        // and state 3 is left only when applying fails.
        if (Interlocked.CompareExchange(ref interlock, 3, 2) == 2)
        {
            // The view is disabled and shows Running before applying, so no further input arrives
            // while regions change.
            SendViewAction(ControlMode2.Disabled);
            SendViewCode(ViewState.Running);

            try
            {
                // ApplyRegions runs on the UI thread. If it throws, the method returns before
                // Terminated, the end of the control and Execute.
                SynchronizeInvoke(() => ApplyRegions(args));
            }
            catch (Exception ex)
            {
                if (GetFailureLog().LogOn)
                {
                    GetFailureLog().Write(nameof(ReadParameters) + ": " + ex);
                }

                Interlocked.CompareExchange(ref interlock, 2, 3);
                SendViewCode(ViewState.Ready);
                SendViewAction(ControlMode2.Enabled);
                return;
            }

            SendViewCode(ViewState.Terminated);
            CompleteOperation();
            ReportViewChange(ControlViewAction.Execute);
        }
    }

    /// <summary>
    /// Pairs every system in view with args[0] as a nullable region; the sequence is lazy, so args
    /// is read on first enumeration.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int?>> GetRegionAssignments(object[] args)
    {
        int? newRegion = (int?) args[0];

        foreach (int systemId in viewIds)
        {
            yield return new KeyValuePair<int, int?>(systemId, newRegion);
        }
    }

    /// <summary>
    /// WaitCallback adapter for FireAndForget; the state argument is ignored.
    /// </summary>
    private void Initialize(object state)
    {
        Initialize();
    }
}
