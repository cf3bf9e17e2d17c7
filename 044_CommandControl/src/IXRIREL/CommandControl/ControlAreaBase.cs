/*
 * Runs arming commands for a set of areas on the control panel and keeps the view in step with the
 * panel's alarm list. Service actions move an int flag word, state, from an allowed state into a
 * working state by compare-and-swap in StartWork. StartWork then snapshots the active alarm ids
 * and hands the matching work method to FireAndForget. The work methods retry device calls through
 * TryExecute while the state stays unchanged, and they answer a failed result with a text and
 * StartAsyncWork. EvaluateAlarms and CollectAlarms rebuild activeAlarms from the device list,
 * adding view entries for new ids and releasing ids that have gone. The evaluating flag keeps
 * ProcessEvents waiting while a collection runs.
 */
using IXRIREL.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UdPluginApi.Data;
using ZalvaRel;
using ZalvaRel.Extensions;
namespace IXRIREL.CommandControl
{
    internal abstract partial class ControlAreaBase<TControl> : TypedControl<TControl, AreaCommand, AreaState, AreaPhase> where TControl : IControlSetArea
    {
        /// <summary>
        /// Event ids of the alarms currently shown in the view. Every read and write happens under
        /// a lock on this set, because work callbacks and alarm evaluation both touch it.
        /// </summary>
        private readonly HashSet<short> activeAlarms = new HashSet<short>();
        /// <summary>
        /// AreaState flags stored as an int so Interlocked and VolatileRead can be used on it.
        /// StartWork, EvaluateAlarms and ResetAreas write it here, and the work loops poll it to
        /// know when to stop.
        /// </summary>
        private int state;
        /// <summary>
        /// Raised by the Inhibit service action and set to null by WaitForSetAreas and ResetAreas.
        /// </summary>
        private EventHandler inhibited;
        internal ControlAreaBase(UdPluginApi.Utilities.IUdFailureLog failureLog, IXRIREL.Utilities.IActiveSystemControl systemControl, int controlId, IXRIREL.CommandControl.AreaCommand command, int[] areas, System.EventHandler<UdPluginApi.Events.EventUdDeviceLog> logHandler, System.EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> viewChangedHandler, System.EventHandler<UdPluginApi.Events.EventUdDeviceControlProgressChangedParameters> progressHandler) : base(failureLog, systemControl, controlId, command, areas, viewChangedHandler, logHandler, progressHandler, ControlMode2.Area)
        {
            this.ATSDevice = IXRIREL.Utilities.ATSDevices.ControlPanel;
        }
        /// <summary>
        /// True while CollectAlarms runs. EvaluateAlarms sets and clears it by compare-and-set so
        /// only one collection runs at a time, and ProcessEvents yields instead of evaluating while
        /// it is set.
        /// </summary>
        private readonly Utilities.AtomicBool evaluating = new IXRIREL.Utilities.AtomicBool(false);
        /// <summary>
        /// Repeats TryExecute until it reports that the action ran, then throws if SetAreas returned false.
        /// Clears the inhibited handler first, so no earlier subscriber is told about this arming.
        /// </summary>
        protected internal void WaitForSetAreas()
        {
            bool succeeded = false;
            this.inhibited = null;
            System.Action setAreas = () =>
            {
                succeeded = this.GetDevice().SetAreas();
            };
            // The empty body retries at once, with no pause, until TryExecute reports that
            // setAreas ran; an exception from TryExecute passes out of this method uncaught.
            do
            {
            }
            while (!this.TryExecute(setAreas));
            // succeeded is only written inside the lambda, so it is false here only when SetAreas
            // ran and returned false.
            if (!succeeded)
            {
                throw new System.Exception(UiResources.ResourceText65());
            }
        }

        protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
        {
            // Inhibit, Forced and Confirm each map to one handler; every other action, and all
            // args, are ignored.
            switch (action)
            {
                case ServiceActions.Inhibit:
                    this.RaiseInhibited(this, System.EventArgs.Empty);
                    break;
                case ServiceActions.Forced:
                    this.OnForced(this, System.EventArgs.Empty);
                    break;
                case ServiceActions.Confirm:
                    this.OnConfirm(this, System.EventArgs.Empty);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Puts the state back to Idle and publishes it before calling UnsafeClose. Then it sends Completed
        /// and updates and closes the view, in that order.
        /// </summary>
        protected internal void ResetAreas()
        {
            this.inhibited = null;
            this.SendResultView(AreaPhase.Resetting);
            // Exchange sets Idle whatever the current state is, so a work loop polling for its own
            // state sees the change and stops on its next check.
            System.Threading.Interlocked.Exchange(ref this.state, (int)(AreaState.Idle));
            this.PublishState();
            this.UnsafeClose();
            this.SendResultView(AreaPhase.Completed);
            this.NotifyView(ControlViewAction.Update);
            this.NotifyView(ControlViewAction.Close);
        }

        protected void LogAlarmEntry(short eventId, Utilities.ControlAreaAlarm.Kind kind)
        {
            // Skips building the payload when no view handler is attached. The payload order is
            // event id, event type, class id, object number, with the enum values cast to int.
            if (this.ViewChanged != null)
            {
                this.SendView(new object[] { eventId, (int)(kind.EventType), (int)(kind.ClassId), kind.ObjectNumber });
            }
        }

        protected void ReleaseAlarm(short eventId)
        {
            this.SendIdView(eventId);
        }

        private void OnConfirm(object sender, System.EventArgs e)
        {
            // Proceeds only if the state holds every ConfirmAllowed flag; the state then becomes
            // Confirming and ConfirmWork is started through FireAndForget.
            this.StartWork(AreaState.ConfirmAllowed, AreaState.Confirming, this.ConfirmWork);
        }

        private void ConfirmWork(object workState)
        {
            // Written by the lambda each time it runs, and read only after TryExecute has reported
            // a run.
            bool succeeded = false;
            System.Action setAreas = () =>
            {
                succeeded = this.GetDevice().SetAreas();
            };
            while (true)
            {
                // Leaves without any message once another call has replaced the state.
                if (this.state != 2048)
                {
                    return;
                }
                try
                {
                    if (this.TryExecute(setAreas))
                    {
                        break;
                    }
                }
                catch (System.Exception)
                {
                    // An exception ends the work silently: neither the failure text nor
                    // StartAsyncWork runs.
                    return;
                }

                // Gives up the rest of the time slice between TryExecute attempts instead of blocking.
                System.Threading.Thread.Sleep(0);
            }
            // Only reached after a run, so this reports a SetAreas call that returned false and
            // then hands over to StartAsyncWork.
            if (!succeeded)
            {
                this.SendText(UiResources.ResourceText65());
                this.StartAsyncWork();
            }
        }

        private void PublishState()
        {
            // VolatileRead gives the latest value written by the Interlocked calls before the mode
            // view is sent.
            AreaState current = (AreaState)System.Threading.Thread.VolatileRead(ref this.state);
            this.SendModeView(current);
        }

        private void PublishFinalState()
        {
            // Reads and sends the state the same way as PublishState; EvaluateAlarms calls it
            // after a completed collection.
            AreaState current = (AreaState)System.Threading.Thread.VolatileRead(ref this.state);
            this.SendModeView(current);
        }

        private void OnForced(object sender, System.EventArgs e)
        {
            // Requires all ForceAllowed flags and moves the state to Forcing before ForcedWork
            // runs.
            this.StartWork(AreaState.ForceAllowed, AreaState.Forcing, this.ForcedWork);
        }

        /// <summary>
        /// Works like ConfirmWork but polls for state 256. An exception here breaks out of the
        /// loop, so when SetAreas has not succeeded the failure text is still sent and StartAsyncWork still
        /// runs.
        /// </summary>
        private void ForcedWork(object workState)
        {
            bool succeeded = false;
            System.Action forcedSetAreas = () =>
            {
                succeeded = this.GetDevice().ForcedSetAreas();
            };
            while (true)
            {
                if (this.state != 256)
                {
                    return;
                }
                try
                {
                    if (this.TryExecute(forcedSetAreas))
                    {
                        break;
                    }
                }
                catch (System.Exception)
                {
                    break;
                }

                System.Threading.Thread.Sleep(0);
            }
            if (!succeeded)
            {
                this.SendText(UiResources.ResourceText64());
                this.StartAsyncWork();
            }
        }

        /// <summary>
        /// Steps through a snapshot of alarm ids while the state still equals expectedState. When
        /// action returns true for an id still held as active, that id is removed and its view
        /// entry is released. StartAsyncWork always runs at the end, however the loop ends.
        /// </summary>
        private void ProcessEvents(IEnumerator<short> events, AreaState expectedState, System.Func<short, bool> action)
        {
            // Holds the result of the last evaluation and is read only after TryExecute has run
            // evaluate in the same iteration.
            bool matched = false;
            System.Action evaluate = () =>
            {
                matched = action(events.Current);
            };
            while (true)
            {
                // A state change, such as a reset or a new command, ends the walk over the
                // snapshot.
                if (System.Threading.Thread.VolatileRead(ref this.state) != (int)(expectedState))
                {
                    break;
                }
                // While EvaluateAlarms is collecting, MoveNext is not called, so the same id stays
                // current and the loop yields until the flag clears.
                if (this.evaluating.Value)
                {
                    Thread.Sleep(0);
                }
                else
                {
                    // The enumerator is the snapshot taken in StartWork, so ids added to
                    // activeAlarms later are not visited.
                    if (!events.MoveNext())
                    {
                        break;
                    }
                    try
                    {
                        if (!this.TryExecute(evaluate))
                        {
                            break;
                        }
                    }
                    catch (System.Exception)
                    {
                        break;
                    }

                    // The id is released from the view only if it was still in activeAlarms, so an
                    // id already removed by CollectAlarms is not released twice.
                    if (matched)
                    {
                        bool removed;
                        lock (this.activeAlarms)
                        {
                            removed = this.activeAlarms.Remove(events.Current);
                        }
                        if (removed)
                        {
                            this.ReleaseAlarm(events.Current);
                        }
                    }
                }
            }
            this.StartAsyncWork();
        }

        private void RaiseInhibited(object sender, System.EventArgs e)
        {
            // Copying to a local first means that resetting inhibited to null between the check
            // and the call cannot cause a null invocation.
            System.EventHandler handler = this.inhibited;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnSet(object sender, System.EventArgs e)
        {
            // Same pattern as OnConfirm, using the SetAllowed and Setting flags.
            this.StartWork(AreaState.SetAllowed, AreaState.Setting, this.InhibitFaults);
        }

        private void OnUnset(object sender, System.EventArgs e)
        {
            this.StartWork(AreaState.UnsetAllowed, AreaState.Unsetting, this.InhibitActives);
        }

        private bool CollectAlarms(System.Func<bool, IXRIREL.Utilities.ControlAreaAlarm> fetchAlarm)
        {
            HashSet<short> remaining;
            lock (this.activeAlarms)
            {
                // A copy of the ids held before this pass; any id the device does not return again
                // stays in it and is released after the loop. For example, with {3, 7} active and
                // the device returning 7 and then 9, id 9 is added and logged, id 3 is released,
                // and {7, 9} remains.
                remaining = new HashSet<short>(this.activeAlarms);
            }
            bool firstPass = true;
            while (true)
            {
                IXRIREL.Utilities.ControlAreaAlarm alarm = null;
                // Checked before every fetch: a Busy flag ends the pass at once with false, and
                // nothing is released.
                if ((System.Threading.Thread.VolatileRead(ref this.state) & (int)(AreaState.Busy)) != 0)
                {
                    return false;
                }
                try
                {
                    System.Action fetch = () =>
                    {
                        // firstPass is true only for the first fetch of this pass and false for
                        // every later one.
                        alarm = fetchAlarm(firstPass);
                    };
                    // When TryExecute reports that the fetch did not run, this returns true at once and
                    // skips the release step. A thrown exception leaves the loop instead, so the
                    // release step still runs.
                    if (!this.TryExecute(fetch))
                    {
                        return true;
                    }
                }
                catch (System.Exception)
                {
                    break;
                }
                // A null alarm marks the end of the device list.
                if (alarm == null)
                {
                    break;
                }
                firstPass = false;
                short eventId = alarm.Value.EventId;
                bool isNew = false;
                lock (this.activeAlarms)
                {
                    // Removing from remaining and adding to activeAlarms happen under one lock,
                    // the same lock ProcessEvents uses for its removals.
                    remaining.Remove(eventId);
                    if (!this.activeAlarms.Contains(eventId))
                    {
                        this.activeAlarms.Add(eventId);
                        isNew = true;
                    }
                }
                if (isNew)
                {
                    this.LogAlarmEntry(eventId, alarm.Key);
                    string message = string.Format(UiResources.ResourceText45(), alarm.Value.Areas.ToDelimitedString(), alarm.Key.ToString());
                    // Only new ids are logged and reported, at progress 50 with warning severity,
                    // so an alarm returned on every pass is reported once.
                    this.ReportProgress(50, message, UdPluginApi.UdLogSeverity.Warning);
                }
            }
            // These ids were active before this pass but not returned by the device, so their view
            // entries are released and they leave the set.
            foreach (var releasedId in remaining)
            {
                this.ReleaseAlarm(releasedId);
                lock (this.activeAlarms)
                {
                    this.activeAlarms.Remove(releasedId);
                }
            }
            return true;
        }

        private void EvaluateAlarms(bool continuing, System.Func<bool, IXRIREL.Utilities.ControlAreaAlarm> fetchAlarm, AreaPhase phase, AreaState newState)
        {
            // A fresh evaluation moves to newState, publishes it and the phase, updates the view
            // and forgets all earlier alarm ids, so the first collection treats every alarm as
            // new.
            if (!continuing)
            {
                System.Threading.Interlocked.Exchange(ref this.state, (int)(newState));
                this.PublishState();
                this.SendResultView(phase);
                this.NotifyView(ControlViewAction.Update);
                lock (this.activeAlarms)
                {
                    this.activeAlarms.Clear();
                }
            }
            // A Busy state skips both the collection and the final publish.
            if ((System.Threading.Thread.VolatileRead(ref this.state) & (int)(AreaState.Busy)) != 0)
            {
                return;
            }
            // If a collection is already running, this call does not collect but still publishes
            // the final state below when not continuing.
            if (this.evaluating.CompareAndSet(false, true))
            {
                try
                {
                    if (!this.CollectAlarms(fetchAlarm))
                    {
                        return;
                    }
                }
                finally
                {
                    // Runs on every exit from the try, including the early return and an
                    // exception, so the flag is always cleared again.
                    this.evaluating.CompareAndSet(true, false);
                }
            }
            if (!continuing)
            {
                this.PublishFinalState();
            }
        }

        private void StartWork(AreaState requiredState, AreaState targetState, System.Threading.WaitCallback work)
        {
            // A plain read is enough; a stale value only makes the compare-exchange below fail,
            // and that call returns the real value for the next try.
            AreaState current = (AreaState)this.state;
            while (true)
            {
                // Every bit of requiredState must be set. The check repeats after each lost race,
                // so a state that has moved away from the allowed one stops the attempt.
                if ((current & requiredState) != requiredState)
                {
                    return;
                }
                // Only one caller can win the move from current to targetState; a caller that
                // loses gets the newer state back and loops.
                AreaState previous = (AreaState)System.Threading.Interlocked.CompareExchange(ref this.state, (int)(targetState), (int)(current));
                if (previous == current)
                {
                    IEnumerator<short> events;
                    lock (this.activeAlarms)
                    {
                        // The snapshot is taken after the state change, so the work sees the ids
                        // active at that point and later changes to the set do not disturb its
                        // enumeration.
                        events = (new List<short>(activeAlarms)).GetEnumerator();
                    }
                    ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ManifestStringTable.ResolveString(-1378802567), work, events);
                    this.PublishState();
                    return;
                }
                current = previous;
            }
        }
    }
}
