/*
 * Drives the reset of area alarms through a confirmation state held in resetConfirmationState: 0
 * before the first idle, 1 when a reset may be confirmed, and 2 while a confirmed reset runs. Idle
 * control states poll the collected alarms into resetAlarms and push new or vanished alarms to the
 * view. A Confirm service action moves the state from 1 to 2 and starts ResetControlsAsync on a
 * background task, whose finally returns it to 1. ResetControlsAsync waits for updatingAlarms to
 * clear, and polling stops once the state is 2.
 */
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Command controller for area member control resets.
/// </summary>
internal sealed partial class AreaResetController : GenericControlBase<IControlResetArea, AreaCommand, ConfirmValue, ControlViewState> {
  /// <summary>
  /// Confirmation state (0, 1 or 2 as described above), changed with Interlocked and read either
  /// volatile or plain.
  /// </summary>
  private int resetConfirmationState;
  /// <summary>
  /// Control ids whose alarms have been reported to the view and not yet cleared; both the poll and
  /// the background reset change it, so each access locks the set itself.
  /// </summary>
  private readonly HashSet<short> resetAlarms = new HashSet<short>();
  /// <summary>
  /// True while CheckForActiveAlarms runs; entry uses compare-and-set, so only one poll runs at a
  /// time.
  /// </summary>
  private readonly AtomicBool updatingAlarms = new AtomicBool(false);

  /// <summary>
  /// Creates a new controller for <see cref="AreaCommand" />.
  /// </summary>
  /// <param name="log">The log.</param>
  /// <param name="system">The active system.</param>
  /// <param name="deviceId">The device identifier.</param>
  /// <param name="controlIds">An array of supported control identifiers.</param>
  /// <param name="eventEvent">Event handler for event log information.</param>
  /// <param name="viewEvent">Event handler for view changes.</param>
  internal AreaResetController(IUdFailureLog log, IActiveSystemControl system, int deviceId, int[] controlIds, EventHandler<EventUdDeviceLog> eventEvent, EventHandler<EventUdDeviceControlViewChangedParameters> viewEvent)
    : base(log, system, deviceId, AreaCommand.Reset, controlIds, viewEvent, eventEvent, null, ControlMode.Closed) {
    Device = ZENBEZADevices.ControlArea;
  }

  /// <summary>
  /// Required offers the view a reset confirmation, and None withdraws it.
  /// </summary>
  internal void SetAreaActive(bool active) {
    SendViewAction(active ? ConfirmValue.Required : ConfirmValue.None);
  }

  protected internal override void HandleServiceAction(ServiceActions actionId, params object[] parameters) {
    if (actionId == ServiceActions.Confirm)
      ConfirmUnitReset(parameters);
  }

  protected internal override void OnControlState(ControlState state) {
    switch (state) {
      case ControlState.Idle: {
          CheckForActiveAlarms();
          // Moves 0 to 1 only, so an idle report during a running reset (state 2) leaves the state
          // untouched.
          Interlocked.CompareExchange(ref resetConfirmationState, 1, 0);
          SetAreaActive(true);
          SendViewCode(ControlViewState.Ready);
          break;
        }

      case ControlState.Started: {
          // Stops the area and withdraws the confirmation before reporting Running and an Abort
          // action to the view.
          StopArea();
          SetAreaActive(false);
          SendViewCode(ControlViewState.Running);
          ReportViewChange(ControlViewAction.Abort);
          break;
        }
    }
  }

  protected internal override void OnControlStateFailed(ControlState state) {
    if (state == ControlState.Idle) {
      SendViewCode(ControlViewState.Ready);
      CheckForActiveAlarms();

      // Offers confirmation again only when no reset is running; at 0 or 2 the view keeps its
      // current setting.
      if (Thread.VolatileRead(ref resetConfirmationState) == 1) {
        SetAreaActive(true);
      }
    }
  }

  protected void RaiseAlarmEvent(short controlId, ControlAreaAlarm.Kind alarmStateInfo) {
    if (ViewChangedHandler == null)
      return;

    // The payload order is control id, event type, class id and object number, with both enums
    // sent as int.
    SendViewUpdate(new object[] { controlId, (int)alarmStateInfo.EventType, (int)alarmStateInfo.ClassId, alarmStateInfo.ObjectNumber });
  }

  protected void ClearAlarm(short controlId) {
    SendViewShort(controlId);
  }

  /// <summary>
  /// Resets list of stored controls asynchronously.
  /// </summary>
  /// <param name="parameters">The parameters.</param>
  private void ResetControlsAsync(object[] parameters) {
    try {
      // Yields until any running alarm poll finishes, so the poll can't report an id while it is
      // being reset.
      while (updatingAlarms.Value)
        Thread.Sleep(0);

      SendViewCode(ControlViewState.Resetting);

      foreach (object parameter in parameters) {
        // Each parameter must be a boxed short; a boxed int would throw InvalidCastException here,
        // outside the inner try, and end the loop.
        short controlId = (short)parameter;
        bool wasCleared = false;

        try {
          // ResetControl reports through the callback whether the alarm was cleared; a false guard
          // result or any exception stops the whole batch, leaving later ids uncleared and still
          // in resetAlarms.
          if (!RunGuarded(() => ResetControl(controlId, r => wasCleared = r))) {
            return;
          }
        } catch (Exception) {
          return;
        }

        if (!wasCleared)
          continue;

        ClearAlarm(controlId);

        lock (resetAlarms) {
          resetAlarms.Remove(controlId);
        }
      }
    } finally {
      // Runs on every exit, including an early return, so the area can be confirmed again.
      resetConfirmationState = 1;
    }
  }

  /// <summary>
  /// Checks if there are still active alarms when enumerating the list of areas.
  /// </summary>
  private void CheckForActiveAlarms() {
    if (resetConfirmationState == 2)
      return;

    if (!updatingAlarms.CompareAndSet(false, true))
      return;

    try {
      HashSet<short> remainingAlarms;

      lock (resetAlarms) {
        // Snapshot of the reported ids; ids still in it after the loop were not returned by this
        // poll.
        remainingAlarms = new HashSet<short>(resetAlarms);
      }

      bool isFirstPass = true;

      while (true) {
        ControlAreaAlarm currentAlarm = null;

        if (resetConfirmationState == 2)
          return;

        try {
          // isFirstPass is true only for the first read, and a null result ends the enumeration.
          if (!RunGuarded(() => currentAlarm = ReadCollectedAlarm(isFirstPass)))
            return;
        } catch (Exception) {
          return;
        }

        if (currentAlarm == null)
          break;

        isFirstPass = false;

        short controlId = currentAlarm.Value.EventId;

        bool isNewAlarm = false;

        lock (resetAlarms) {
          remainingAlarms.Remove(controlId);

          if (!resetAlarms.Contains(controlId)) {
            resetAlarms.Add(controlId);
            isNewAlarm = true;
          }
        }

        // With resetAlarms {3, 5} and reads returning 5, 7 and then null: 5 is already known, 7 is
        // added and raised, and 3 remains and is cleared below, leaving {5, 7}.
        if (isNewAlarm)
          RaiseAlarmEvent(controlId, currentAlarm.Key);
      }

      // Reached only when the enumeration ended normally; an early return keeps stale ids until a
      // later poll.
      foreach (short alarm in remainingAlarms) {
        ClearAlarm(alarm);
        lock (resetAlarms)
          resetAlarms.Remove(alarm);
      }
    } finally {
      updatingAlarms.CompareAndSet(true, false);
    }
  }

  private void ConfirmUnitReset(object[] parameters) {
    // Only a caller that sees state 1 wins; a confirm at 0 or during a running reset is ignored.
    if (Interlocked.CompareExchange(ref resetConfirmationState, 2, 1) == 1) {
      SetAreaActive(false);

      SendViewCode(ControlViewState.Ready);

      // Runs the reset off the calling thread, and failures go to the failure log; parameters are
      // the control ids to reset.
      ZalvaRel.Utilities.FireAndForget(GetFailureLog(), ResourceDecoder.GetString(1698616867), _ => ResetControlsAsync(parameters), null);
    }
  }
}
