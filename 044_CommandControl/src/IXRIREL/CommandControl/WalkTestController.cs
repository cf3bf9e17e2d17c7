/*
 * Drives a walk test on the control panel and shows each walk list alarm with its test state.
 * Entering the preparing state omits outer block areas when that option is set, loads the device's
 * walk list into alarms keyed by alarm kind, sends each entry to the view and marks the walk
 * ready. The Start service action then starts the walk once. When the walk stops, walk events from
 * the device mark pending entries as tested. When it completes, the events mark entries failed,
 * the remaining pending entries become tested, the failed ones are sent again and the control
 * closes.
 */
using System;
using UdPluginApi;
using UdPluginApi.Data;
using System.Collections.Generic;
using IXRIREL.Utilities;
namespace IXRIREL.CommandControl
{
    internal sealed class WalkTestController : TypedControl<IControlWalkTest, AreaCommand, WalkTestPhase, WalkTestStep>
    {
        private readonly WalkTestOptions options;
        /// <summary>
        /// A copy of the caller's areas when outer blocks are omitted, otherwise null; it is read
        /// only when that option is set.
        /// </summary>
        private readonly int[] omittedAreas;
        /// <summary>
        /// One entry per alarm kind from the walk list, refilled on each preparation.
        /// </summary>
        private readonly IDictionary<ControlAreaAlarm.Kind, AlarmWalkEntry> alarms = new Dictionary<ControlAreaAlarm.Kind, AlarmWalkEntry>();
        /// <summary>
        /// 0 before preparation, 1 once prepared, 2 once started.
        /// </summary>
        private int walkState;
        /// <summary>
        /// With OmitOuterBlocksFromTest set, the base control gets no areas and the areas are kept
        /// for OmitAreas instead; the clone keeps later changes to the caller's array out of this
        /// control.
        /// </summary>
        internal WalkTestController(UdPluginApi.Utilities.IUdFailureLog failureLog, IXRIREL.Utilities.IActiveSystemControl systemControl, int controlId, int[] areas, System.EventHandler<UdPluginApi.Events.EventUdDeviceLog> logHandler, System.EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> viewChangedHandler, WalkTestOptions options) : base(failureLog, systemControl, controlId, AreaCommand.Walktest, (options & WalkTestOptions.OmitOuterBlocksFromTest) != 0 ? new int[0] : areas, viewChangedHandler, logHandler, null, ControlMode2.Area)
        {
            this.options = options;
            this.omittedAreas = (options & WalkTestOptions.OmitOuterBlocksFromTest) != 0 ? (int[])areas.Clone() : null;
            this.ATSDevice = IXRIREL.Utilities.ATSDevices.ControlPanel;
        }

        protected internal override void HandleServiceAction(IXRIREL.CommandControl.ServiceActions action, params object[] args)
        {
            // Only Start is handled; every other action is ignored.
            if (action == ServiceActions.Start)
            {
                this.OnStart(this, EventArgs.Empty);
            }
        }

        protected internal override void OnStateEntered(IXRIREL.Utilities.ControlState newState)
        {
            switch (newState)
            {
                case ControlState.WalkTestPreparing:
                    this.PrepareWalk();
                    break;
                case ControlState.WalkTestStopped:
                    this.FinishWalk();
                    break;
                case ControlState.WalkTestCompleted:
                    this.CompleteWalk();
                    break;
                default:
                    break;
            }
        }

        protected internal override void OnStateConfirmed(IXRIREL.Utilities.ControlState oldState)
        {
            switch (oldState)
            {
                // Leaving the stopped state reads the walk events again and marks any
                // still-pending entries they name as tested.
                case ControlState.WalkTestStopped:
                    this.RefreshAlarms();
                    break;
                default:
                    break;
            }
        }

        private void FinishWalk()
        {
            // The mode goes back to Idle before the Finished step and before the confirmed events
            // are read.
            this.SendPhase(false);
            this.SendResultView(WalkTestStep.Finished);
            this.CollectConfirmedAlarms();
        }

        private void SendPhase(bool active)
        {
            this.SendModeView(active ? WalkTestPhase.Active : WalkTestPhase.Idle);
        }

        private void CompleteWalk()
        {
            this.CollectFailedAlarms();
            this.SendFailedAlarms();
            this.UnsafeClose();
            this.NotifyView(ControlViewAction.Close);
        }

        /// <summary>
        /// Omits outer blocks area by area. The first exception stops the remaining areas, and a
        /// false result from TryExecute is ignored.
        /// </summary>
        private void OmitAreas()
        {
            if ((this.options & WalkTestOptions.OmitOuterBlocksFromTest) != 0)
            {
                int[] areas = this.omittedAreas;
                for (int index = 0; index < areas.Length; index++)
                {
                    int areaId = areas[index];
                    // areaId is declared inside the loop body, so each lambda captures its own
                    // area.
                    System.Action omitArea = () =>
                    {
                        this.GetDevice().AddZone(areaId);
                    };
                    try
                    {
                        this.TryExecute(omitArea);
                    }
                    catch (System.Exception)
                    {
                        break;
                    }
                }
            }
        }

        private void LoadUnconfirmedAlarms()
        {
            this.NotifyView(ControlViewAction.Update);
            // Clearing first makes each preparation start from the current walk list only.
            alarms.Clear();
            bool firstPass = true;
            IXRIREL.Utilities.ControlAreaAlarm alarm = null;
            System.Action fetch = () =>
            {
                // firstPass is true for the first call only; the lambda reads the current value
                // when it runs.
                alarm = GetDevice().GetWalkList(firstPass);
            };
            while (true)
            {
                try
                {
                    // A false result from TryExecute or an exception ends loading with whatever
                    // entries were read so far.
                    if (!this.TryExecute(fetch))
                    {
                        break;
                    }
                }
                catch (System.Exception)
                {
                    break;
                }

                if (alarm == null)
                {
                    break;
                }
                firstPass = false;
                AlarmWalkEntry entry = new AlarmWalkEntry(alarm.Key.ObjectNumber, alarm.Key.EventType, alarm.Key.ToString(GetDevice()));
                // Add needs each kind to appear once in the walk list; a repeated kind throws from
                // Add, which is outside the try.
                alarms.Add(alarm.Key, entry);
                this.SendAlarm(entry.Identifier, alarm.Key.EventType, entry);
            }
        }

        private void SendAlarm(short objectNumber, IXRIREL.Utilities.EventType eventType, AlarmWalkEntry entry)
        {
            // The payload order is identifier, event type, entry text, entry state, with the enums
            // cast to int.
            this.SendView(new object[] { objectNumber, (int)(eventType), entry.ToString(), (int)(entry.GetState()) });
        }

        private void PrepareWalk()
        {
            this.OmitAreas();
            this.LoadUnconfirmedAlarms();
            // Moves only from 0 to 1, so preparing again after a start leaves the walk marked as
            // started.
            System.Threading.Interlocked.CompareExchange(ref this.walkState, 1, 0);
            this.SendPhase(true);
            this.SendResultView(WalkTestStep.Ready);
        }

        private void OnStart(object sender, System.EventArgs e)
        {
            // Acts only on the move from 1 to 2, so a Start before preparation, or a second Start,
            // does nothing.
            if (System.Threading.Interlocked.CompareExchange(ref this.walkState, 2, 1) == 1)
            {
                this.SendPhase(true);
                this.SendResultView(WalkTestStep.Started);
                try
                {
                    System.Action startWalk = () =>
                    {
                        this.GetDevice().StartWalk((options & WalkTestOptions.WithoutFrontAlarms) != 0);
                    };
                    // An exception from the device call is swallowed; the view already shows
                    // Started either way.
                    this.TryExecute(startWalk);
                }
                catch (System.Exception)
                { }
            }
        }

        private void RefreshAlarms()
        {
            this.CollectConfirmedAlarms();
        }

        private void SendFailedAlarms()
        {
            // Sends every failed entry, using the kind's object number as the identifier.
            foreach (var entry in alarms)
            {
                if (entry.Value.GetState() == AlarmWalkState.Failed)
                {
                    this.SendAlarm(entry.Key.ObjectNumber, entry.Key.EventType, entry.Value);
                }
            }
        }

        private void CollectFailedAlarms()
        {
            bool firstPass = true;
            IXRIREL.Utilities.ControlAreaAlarm alarm = null;
            System.Action fetch = () =>
            {
                alarm = GetDevice().GetWalkEvent(firstPass);
            };
            while (true)
            {
                try
                {
                    if (!this.TryExecute(fetch))
                    {
                        // A false result or an exception returns at once, so the pending entries
                        // are not marked tested below.
                        return;
                    }
                }
                catch (System.Exception)
                {
                    return;
                }

                if (alarm == null)
                {
                    break;
                }
                AlarmWalkEntry found = null;
                firstPass = false;
                // Events for kinds that are not in the walk list are ignored; a listed kind
                // becomes Failed whatever its current state.
                if (this.alarms.TryGetValue(alarm.Key, out found))
                {
                    found.SetState(AlarmWalkState.Failed);
                }
            }
            // Entries that no event marked failed become tested. For example, with A, B and C
            // pending and one event for B, B becomes Failed, A and C become Tested and are sent,
            // and SendFailedAlarms then sends B.
            foreach (var entry in alarms)
            {
                if (entry.Value.GetState() == AlarmWalkState.Pending)
                {
                    entry.Value.SetState(AlarmWalkState.Tested);
                    this.SendAlarm(entry.Value.Identifier, entry.Key.EventType, entry.Value);
                }
            }
        }

        private void CollectConfirmedAlarms()
        {
            bool firstPass = true;
            IXRIREL.Utilities.ControlAreaAlarm alarm = null;
            System.Action fetch = () =>
            {
                alarm = GetDevice().GetWalkEvent(firstPass);
            };
            while (true)
            {
                try
                {
                    if (!this.TryExecute(fetch))
                    {
                        break;
                    }
                }
                catch (System.Exception)
                {
                    break;
                }

                if (alarm == null)
                {
                    break;
                }
                AlarmWalkEntry found = null;
                firstPass = false;
                if (this.alarms.TryGetValue(alarm.Key, out found))
                {
                    // Only pending entries change here; tested and failed entries keep their state
                    // and are not sent again.
                    switch (found.GetState())
                    {
                        case AlarmWalkState.Pending:
                            found.SetState(AlarmWalkState.Tested);
                            this.SendAlarm(found.Identifier, alarm.Key.EventType, found);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
