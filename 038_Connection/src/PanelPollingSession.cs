/*
 * Runs one panel configuration pass over a database connection. PanelPollingSession builds a fixed
 * sequence of nested module objects and calls DispatchMessage on each one, passing the session's
 * operation id and ParallelOperationsHandler as the send callback. ExecuteRequest and
 * SynchronizeAttributes use the same module order and the same progress values, but they pass
 * different arguments and apply different guards; SynchronizeAttributes also marks the operation
 * synchronized when it reaches the end, and it always runs CloseOperation. The license tier, read
 * once from the device password, decides which optional steps run and which feature flags the
 * modules receive. Each module registers named parameters tied to message property ids, builds
 * device requests, and moves values between device replies and database tables by overriding hooks
 * of ModuleCore and ModuleBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ace;
using Ace.Ats;
using ZENBEZA.Config;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

internal sealed partial class PanelPollingSession : DatabaseOperation
{
    /// <summary>
    /// Status message factory, resolved once in the constructor. Every nested module builds its
    /// requests through owner._messageFactory, so this field must be set before any module is
    /// created. Otherwise the first CreateMessage call in a module would fail.
    /// </summary>
    private readonly IMessageFactory _messageFactory;
    /// <summary>
    /// Read once from the device password and cached for the whole session. Every Is... helper
    /// below compares against this single value, so a different password needs a new session before
    /// any tier-based choice changes.
    /// </summary>
    private readonly LicenseTier _licenseTier;

    /// <summary>
    /// All six arguments go straight to DatabaseOperation. The body then resolves the factory from
    /// the connection and reads the tier from the password. An exception from either call leaves
    /// the constructor, so no half-built session exists.
    /// </summary>
    internal PanelPollingSession(Action<Exception> onException, IDbConnection dbConnection,
        int panelId, PanelConnection connection, AtsDgpDevice dgpDevice, string devicePassword)
        : base(onException, dbConnection, panelId, connection, dgpDevice, devicePassword)
    {
        _messageFactory = connection.Resolve<IMessageFactoryProvider>().GetStatusFactory();
        _licenseTier = new LicenseReader(devicePassword).ReadTier();
    }

    internal LicenseTier GetTier()
    {
        return _licenseTier;
    }

    /// <summary>
    /// Retry limit depends on whether the full firmware version string is in the supported list: 10
    /// for a listed version, 8 otherwise. The property has no backing field, so the list lookup
    /// runs again on every read.
    /// </summary>
    internal override int MaxRetryCount => IsPanelSupported() ? 10 : 8;

    /// <summary>
    /// True only for exactly the Basic tier, since the test is == and not &gt;=. ExecuteRequest
    /// passes this value as the fourth (limited) argument to most module dispatches, so only a
    /// Basic session runs those dispatches with limited set.
    /// </summary>
    private bool IsMasterModule()
    {
        return GetTier() == LicenseTier.Basic;
    }

    /// <summary>
    /// True for Standard and every tier whose enum value is not lower, because the comparison uses
    /// the enum's numeric order. It gates the schedule and access-time steps at the end of both
    /// request methods and sets the door module's linked flag, which turns on the device door scan
    /// and the link modules.
    /// </summary>
    private bool IsSyncRequired()
    {
        return GetTier() >= LicenseTier.Standard;
    }

    /// <summary>
    /// Advanced tier or higher. ExecuteRequest feeds this to SystemModule.SetEnabled and
    /// PartitionModule.SetArmed. With the flag false, those modules throw at dispatch when the
    /// database already holds their records for the operation.
    /// </summary>
    private bool IsOutModule()
    {
        return GetTier() >= LicenseTier.Advanced;
    }
    /// <summary>
    /// Full tier or higher, the same threshold as the two helpers below. ExecuteRequest uses it as
    /// the door module's timed flag. Without that flag, DoorModule.DispatchMessage throws when the
    /// operation has door records.
    /// </summary>
    private bool IsOutModuleReagent()
    {
        return GetTier() >= LicenseTier.Full;
    }

    /// <summary>
    /// Full tier or higher. It becomes the tracker module's locked flag, and an unlocked tracker
    /// refuses to dispatch once any tracker row exists for the operation.
    /// </summary>
    private bool IsBroadcastsAllowed()
    {
        return GetTier() >= LicenseTier.Full;
    }

    /// <summary>
    /// Full tier or higher. It is passed as the door module's alarmed flag, which DoorModule checks
    /// before it allows an operation that has lift records.
    /// </summary>
    private bool IsEventTimeRequestAllowed()
    {
        return GetTier() >= LicenseTier.Full;
    }

    /// <summary>
    /// Runs the whole module chain for one request. SaveModule always runs first. A session that is
    /// neither locked nor busy stops at progress 1. A busy but unlocked session runs the
    /// controller, tracker, status, activation and relay steps and stops at 34. A locked session
    /// continues through doors to cards, and from the Standard tier up it adds schedules and access
    /// times, ending at 550. Each step reports a progress number and then a localized text before
    /// it dispatches. Nothing is caught here, so a module exception ends the request.
    /// </summary>
    protected internal override void ExecuteRequest(IPanelFlags flags)
    {
        // Read once here. A value of 0 gives a capacity of four to the door, system, output,
        // sensor and schedule modules below; any other value gives eight. The value is also passed
        // to DoorModule, which uses it to choose its parameter layout.
        var moduleNumber = GetPanelInfo().GetModuleNumber();
        // Equivalent to !IsAuthorized || IsOnline: an unauthorized session always gets true, and
        // an authorized one gets true only while online. Example: authorized and offline gives
        // false. That false then goes as the third argument to the status, activation, relay,
        // timer, zone, input, label, keypad, partition, timestamp, card and access-time
        // dispatches.
        bool allowSync = flags.IsAuthorized() ? flags.IsOnline() : true;

        // Uses the three-argument overload with false. It runs before the flag checks, so this
        // module is dispatched on every call, including calls that return at the next line.
        new SaveModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, false);

        InvokeOperationProgress(1);
        // First gate: leaves when the session is neither locked nor busy. Busy alone passes this
        // gate but is stopped by the second gate after the relay step.
        if (!flags.IsLocked() && !flags.IsBusy())
        {
            return;
        }
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073510)));
        // IsPanelSupported is evaluated again here. ControllerSettings keeps the result and uses
        // it as the mode value it writes when the device leaves the mode unset: 5 for a listed
        // firmware version, 1 otherwise.
        var controllerSettings = new ControllerSettings(this, IsPanelSupported());
        // Sequence, controller id and table id must be set before dispatch. PrepareSave compares
        // the stored controller id with GetControllerId, and the sequence is the first value of
        // the delete condition it builds when they differ.
        controllerSettings.SetSequence(GetPanelId());
        controllerSettings.SetControllerId(GetPanelInfo().GetControllerNumber());
        controllerSettings.SetTableId(GetPanelInfo().GetModuleNumber());
        // Both boolean arguments are true here. The later module calls pass IsMasterModule as the
        // fourth argument instead.
        controllerSettings.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, true);

        InvokeOperationProgress(3);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073497)));
        var tracker = new TrackerModule(this);
        // Must be set before dispatch, because TrackerModule.DispatchMessage reads it to decide
        // whether existing tracker records are an error.
        tracker.SetLocked(IsBroadcastsAllowed());
        tracker.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

        InvokeOperationProgress(4);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073592)));
        // Status entries follow allowSync for the third argument, so an authorized offline session
        // dispatches them with false.
        new StatusModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(14);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073542)));
        var activation = new ActivationModule(this);
        // The panel id serves as the relay id. PrepareSave uses it in the delete condition when a
        // stored active flag differs from the true requested on the next line.
        activation.SetRelayId(GetPanelId());
        activation.SetActive(true);
        activation.DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(24);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073638)));
        var relays = new RelayModule(this);
        relays.SetControllerTarget(GetPanelId());
        // Only 0 and 2 are kept for the relay value parameter. RelayModule resets any other stored
        // value to 0 both on load and before save, and it deletes linked records when a reset
        // happens before a save.
        relays.SetAllowedValues(new[] { 0, 2 });
        relays.DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(34);
        // Second gate: a busy but unlocked session ends here at progress 34. Only a locked session
        // configures doors and the remaining modules.
        if (!flags.IsLocked())
        {
            return;
        }
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073614)));
        // Capacity follows the module number (4 for 0, 8 otherwise). The module number itself
        // decides whether the door name parameter is registered as a regular or as an extra
        // parameter.
        var doors = new DoorModule(this, moduleNumber == 0 ? 4 : 8, moduleNumber);
        // All four door flags must be set before dispatch, because DoorModule.DispatchMessage and
        // its step callbacks read them. Enabled goes to every loop and link dispatch. Linked turns
        // on the device door scan and the link modules. Timed and alarmed decide whether door and
        // lift records are allowed at all.
        doors.SetEnabled(true);
        doors.SetLinked(IsSyncRequired());
        doors.SetTimed(IsOutModuleReagent());
        doors.SetAlarmed(IsEventTimeRequestAllowed());
        doors.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

        InvokeOperationProgress(42);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073706)));
        var system = new SystemModule(this, moduleNumber == 0 ? 4 : 8);
        // Without this flag, SystemModule throws at dispatch when system rows exist for the
        // operation.
        system.SetEnabled(IsOutModule());
        system.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

        InvokeOperationProgress(50);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073780)));
        // Output, sensor, door, system, tracker and schedule dispatches always pass true as the
        // third argument. Every other module after the controller step passes allowSync.
        new OutputModule(this, moduleNumber == 0 ? 4 : 8)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

        InvokeOperationProgress(58);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073745)));
        new TimerModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        // Progress values are absolute and rise in uneven steps, 58 to 158 here.
        // SynchronizeAttributes reports the same values in the same order.
        InvokeOperationProgress(158);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073852)));
        new SensorModule(this, moduleNumber == 0 ? 4 : 8)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

        InvokeOperationProgress(166);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073798)));
        // The zone module uses its extended layout when the number after the first dot of the
        // firmware version is at least 50751. For a version such as 2.50751 that part is 50751, so
        // four more boolean parameters are registered and the primary message type is built.
        new ZoneModule(this, GetFirmwareMinorVersion() >= 50751)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(198);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073889)));
        new InputModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(230);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073868)));
        new LabelModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(262);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073942)));
        new KeypadModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(278);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074047)));
        var partitions = new PartitionModule(this);
        // Armed state comes from the Advanced-tier check. Without it, PartitionModule throws as
        // soon as any partition row is assigned for the operation.
        partitions.SetArmed(IsOutModule());
        partitions.DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(326);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074012)));
        new TimestampModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(426);
        InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074083)));
        new CardModule(this)
            .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

        InvokeOperationProgress(442);
        // Schedules and access times are sent only from the Standard tier up. Lower tiers finish
        // at progress 442.
        if (IsSyncRequired())
        {
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074061)));
            new ScheduleModule(this, moduleNumber == 0 ? 4 : 8)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true, IsMasterModule());

            // The schedule step is reported as 450 and the access-time step as 550, the last value
            // of the run.
            InvokeOperationProgress(450);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074159)));
            new AccessTimeModule(this)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, allowSync, IsMasterModule());

            InvokeOperationProgress(550);
        }
    }

    /// <summary>
    /// Same module order and progress values as ExecuteRequest, but every dispatch uses the
    /// three-argument overload and no tier flags are passed to the tracker, partition, system or
    /// activation guards. It adds an early exit for an offline operation with pending records.
    /// MarkSynchronized runs only when the chain reaches its end. Every early return and every
    /// exception still passes through the finally block, so CloseOperation runs on each path.
    /// </summary>
    protected internal override void SynchronizeAttributes(IPanelFlags flags)
    {
        var moduleNumber = GetPanelInfo().GetModuleNumber();
        try
        {
            new SaveModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, false);

            InvokeOperationProgress(1);
            // Same first gate as ExecuteRequest. It comes after the save step, so that step is
            // dispatched even when nothing else runs.
            if (!flags.IsLocked() && !flags.IsBusy())
            {
                return;
            }
            // An offline operation with pending records ends the pass before any controller write.
            // Because && short-circuits, the pending-count query runs only when the session is
            // offline; online sessions skip it entirely.
            if (!flags.IsOnline() && HasPendingRecords())
            {
                return;
            }
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073510)));
            // Built the same way as in ExecuteRequest, so PrepareSave sees the same controller id
            // and sequence.
            var controllerSettings = new ControllerSettings(this, IsPanelSupported());
            controllerSettings.SetSequence(GetPanelId());
            controllerSettings.SetControllerId(GetPanelInfo().GetControllerNumber());
            controllerSettings.SetTableId(GetPanelInfo().GetModuleNumber());
            controllerSettings.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(3);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073497)));
            // The tracker's locked flag is not set here, so it keeps its false default.
            new TrackerModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(4);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073592)));
            new StatusModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(14);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073542)));
            var activation = new ActivationModule(this);
            activation.SetRelayId(GetPanelId());
            activation.SetActive(true);
            activation.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(24);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073638)));
            var relays = new RelayModule(this);
            relays.SetControllerTarget(GetPanelId());
            relays.SetAllowedValues(new[] { 0, 2 });
            // Apart from the first save step, this relay call is the only one in this chain that
            // passes false.
            relays.DispatchMessage(GetOperationId(), ParallelOperationsHandler, false);

            InvokeOperationProgress(34);
            // Same second gate as ExecuteRequest: without the lock, the pass ends at 34 and
            // MarkSynchronized does not run.
            if (!flags.IsLocked())
            {
                return;
            }
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073614)));
            // Only the linked flag is set on the door module here. Enabled, timed and alarmed keep
            // their false defaults.
            var doors = new DoorModule(this, moduleNumber == 0 ? 4 : 8, moduleNumber);
            doors.SetLinked(IsSyncRequired());
            doors.DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(42);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073706)));
            new SystemModule(this, moduleNumber == 0 ? 4 : 8)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(50);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073780)));
            new OutputModule(this, moduleNumber == 0 ? 4 : 8)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(58);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073745)));
            new TimerModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(158);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073852)));
            new SensorModule(this, moduleNumber == 0 ? 4 : 8)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(166);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073798)));
            new ZoneModule(this, GetFirmwareMinorVersion() >= 50751)
                .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(198);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073889)));
            new InputModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(230);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073868)));
            new LabelModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(262);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061073942)));
            new KeypadModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(278);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074047)));
            new PartitionModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(326);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074012)));
            new TimestampModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(426);
            InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074083)));
            new CardModule(this).DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

            InvokeOperationProgress(442);
            // Same tier gate as ExecuteRequest. Below Standard, the pass goes straight from
            // progress 442 to MarkSynchronized.
            if (IsSyncRequired())
            {
                InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074061)));
                new ScheduleModule(this, moduleNumber == 0 ? 4 : 8)
                    .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

                InvokeOperationProgress(450);
                InvokeOperationProgress(CultureResources.GetString(StringResolver.Lookup(1061074159)));
                new AccessTimeModule(this)
                    .DispatchMessage(GetOperationId(), ParallelOperationsHandler, true);

                InvokeOperationProgress(550);
            }

            // Reached only when no early return happened. It records the operation as synchronized
            // before the finally block runs CloseOperation.
            MarkSynchronized();
        }
        finally
        {
            // Runs on every exit path: normal completion, each return above, and exceptions thrown
            // by any module.
            CloseOperation();
        }
    }

    /// <summary>
    /// Loads configuration for this operation id and imports it from XML only when the database has
    /// none yet. Every exception is caught and dropped. So when this runs from the finally block,
    /// it never replaces an exception already leaving SynchronizeAttributes, and a failed import
    /// leaves no trace in the caller.
    /// </summary>
    private void CloseOperation()
    {
        try
        {
            var loader = new ConfigDatabaseLoader(GetDbConnection(), GetOperationId());
            if (!loader.ExistsInDatabase())
            {
                loader.ImportFromXml();
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Takes the second dot-separated part of the firmware version as an integer. Example:
    /// 3.50800.2 gives 50800. The string must contain at least one dot and that part must be
    /// numeric; otherwise the Split index or Convert.ToInt32 throws.
    /// </summary>
    private int GetFirmwareMinorVersion()
    {
        return Convert.ToInt32(GetPanelFirmwareVersion().Split('.')[1]);
    }

    /// <summary>
    /// Метод производит валидацию полной версии ПО
    /// </summary>
    /// <param name="fullVersion">Строка с кодом версии прошивки</param>
    /// <returns>True, если версия ПО поддерживается</returns>
    private static bool IsFirmwareVersionSupportedInternal(string fullVersion)
    {
        // Exact match of the whole string against the supported list, using the default string
        // equality of Contains. Case, suffixes and spacing all count, so 1.2 and 1.2.0 are
        // different entries.
        return SupportedModelNames().Contains(fullVersion);
    }

    /// <summary>
    /// Указывает, поддерживается ли плагином текущая версия ПО прибора
    /// </summary>
    /// <returns></returns>
    private bool IsPanelSupported()
    {
        // Uses the full firmware version string, not only the minor part, so every part must match
        // a listed entry. MaxRetryCount and the controller settings mode both depend on this
        // result.
        return IsFirmwareVersionSupportedInternal(GetPanelFirmwareVersion());
    }

    /// <summary>
    /// Counts rows for this operation, with a fixed second parameter of 1000, and reports whether
    /// the count is positive. The cast requires the scalar to come back as a boxed int. The using
    /// block disposes the command even when the query throws.
    /// </summary>
    private bool HasPendingRecords()
    {
        using (IDbCommand command = GetDbConnection().CreateCommand())
        {
            command.CommandText = StringResolver.Lookup(1061074227);
            command.AddParameter(StringResolver.Lookup(1061060755), DbType.Int32).Value = GetOperationId();
            command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = 1000;
            return (int)command.ExecuteScalar() > 0;
        }
    }

    /// <summary>
    /// Binds the same two parameters as HasPendingRecords (operation id and 1000) and runs the
    /// statement. The affected row count is not checked.
    /// </summary>
    private void MarkSynchronized()
    {
        using (IDbCommand command = GetDbConnection().CreateCommand())
        {
            command.CommandText = StringResolver.Lookup(1061074349);
            command.AddParameter(StringResolver.Lookup(1061060755), DbType.Int32).Value = GetOperationId();
            command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = 1000;
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Handles input entries 1 to 31 of a table with capacity 32; index 16 is never filled or
    /// changed. ApplyChanges sends one message for each index missing from the given list, and one
    /// for each disabled entry that still carries a number.
    /// </summary>
    private sealed class InputModule : ModuleBase
    {
        public InputModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061042614), StringResolver.Lookup(1061042603), StringResolver.Lookup(1061042560), StringResolver.Lookup(1061042662), CDC4Devices.Input, 32)
        {
            // These bounds override the ModuleBase defaults taken from the capacity: lastIndex 31
            // is one less than the capacity of 32.
            firstIndex = 1;
            lastIndex = 31;
            stepName = StringResolver.Lookup(1061042629);
            stepSize = 5;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            // The index parameter uses the same property id that FillMessage writes, so the index
            // sent and the index read back share one property.
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061042727), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061042733), StringResolver.Lookup(1061047476), ParameterKind.Text, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061042719), StringResolver.Lookup(1061029797), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061042689), StringResolver.Lookup(1061052352), ParameterKind.Boolean, ParameterFlags.None, null);
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061042806);

        protected override string ClearResponseName => StringResolver.Lookup(1061042772);

        /// <summary>
        /// Index 16 is refused, so no message is built for it. Every other index is written into
        /// the message's index property at position 0.
        /// </summary>
        protected override bool FillMessage(int index, IMessage message)
        {
            if (index == 16)
            {
                return false;
            }
            message.SetProperty(StringResolver.Lookup(1061042727), 0, index);
            return true;
        }

        /// <summary>
        /// A message passes only when its id equals the module's response id exactly
        /// (invariant-culture comparison) and one numeric property is non-zero. Messages of another
        /// type, or with 0 there, are dropped.
        /// </summary>
        protected override bool IsMessageValid(IMessage message)
        {
            if (!message.Info.Id.Equals(StringResolver.Lookup(1061042603), StringComparison.InvariantCulture))
            {
                return false;
            }
            return (int)message.GetProperty(StringResolver.Lookup(1061029797), 0, typeof(int)) != 0;
        }

        /// <summary>
        /// Works in two passes. The first walks indexes 1 to 31 and sends a message for each one
        /// absent from the list, except 16. The second walks positions 0 to 30; for positions
        /// present in the list, it reads the enabled flag and number stored there, and a disabled
        /// entry whose number is neither 0 nor 16 gets a message too. Example: with list {1, 2},
        /// the first pass sends for 3 to 15 and 17 to 31, and the second looks only at positions 1
        /// and 2.
        /// </summary>
        protected override void ApplyChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (!indexes.Contains(index) && index != 16)
                {
                    Log(string.Format(StringResolver.Lookup(1061042868), index));
                    IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061042835));
                    message.SetProperty(StringResolver.Lookup(1061042934), 0, index);
                    send(message);
                }
            }
            // Positions here are zero-based slots in the parameter arrays, so the bounds are one
            // lower than in the first loop.
            for (int position = firstIndex - 1; position < lastIndex; position++)
            {
                if (indexes.Contains(position) && position != 16)
                {
                    bool enabled = Convert.ToBoolean(GetValue(StringResolver.Lookup(1061042689), position));
                    int number = Convert.ToInt32(GetValue(StringResolver.Lookup(1061030441), position));
                    if (!enabled && number != 16 && number != 0)
                    {
                        Log(string.Format(StringResolver.Lookup(1061042937), number));
                        IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061042835));
                        message.SetProperty(StringResolver.Lookup(1061042934), 0, number);
                        send(message);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Output entries with a capacity of 4 or 8 from the caller. There is no index override, so the
    /// ModuleBase constructor sets lastIndex to the capacity and firstIndex stays 1. FillMessage
    /// adds nothing to the message and always accepts it.
    /// </summary>
    private sealed class OutputModule : ModuleBase
    {
        public OutputModule(PanelPollingSession owner, int capacity)
            : base(owner, StringResolver.Lookup(1061089618), StringResolver.Lookup(1061089609), string.Empty, StringResolver.Lookup(1061089696), CDC4Devices.Output, capacity)
        {
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051610), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061089669), StringResolver.Lookup(1061089781), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061089764), StringResolver.Lookup(1061089748), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061089731), StringResolver.Lookup(1061089851), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061089809), StringResolver.Lookup(1061089807), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061089916), StringResolver.Lookup(1061089896), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061089866), StringResolver.Lookup(1061089958), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061089921), StringResolver.Lookup(1061090046), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090026), StringResolver.Lookup(1061089987), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090106), StringResolver.Lookup(1061090092), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090076), StringResolver.Lookup(1061090060), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090171), StringResolver.Lookup(1061090129), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061090230), StringResolver.Lookup(1061090209), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090203), StringResolver.Lookup(1061090186), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061090296), StringResolver.Lookup(1061090258), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061090361), StringResolver.Lookup(1061090323), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061090425), StringResolver.Lookup(1061090387), ParameterKind.Boolean);
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }
    }

    /// <summary>
    /// Adds two lists of linked numbers per schedule index on top of the base parameters. links is
    /// filled from the device in LoadFromDevice or from the database in LoadFromDatabase.
    /// SaveRecord writes it to the table, and BuildWriteMessages turns it into device messages.
    /// </summary>
    private sealed class ScheduleModule : ModuleBase
    {
        /// <summary>
        /// Keys are 1-based schedule indexes. Methods that receive a 0-based index look up index +
        /// 1.
        /// </summary>
        private Dictionary<int, ModuleLinks> links = new Dictionary<int, ModuleLinks>();

        /// <summary>
        /// Capacity is 4 or 8. There is no range override, so entries run from 1 to the capacity.
        /// The parent parameter is registered under keyField.
        /// </summary>
        public ScheduleModule(PanelPollingSession owner, int capacity)
            : base(owner, StringResolver.Lookup(1061091407), StringResolver.Lookup(1061091492), string.Empty, StringResolver.Lookup(1061091481), CDC4Devices.Schedule, capacity)
        {
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051877), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061091582), StringResolver.Lookup(1061091562), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091525), StringResolver.Lookup(1061091633), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091628), StringResolver.Lookup(1061091591), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091696), StringResolver.Lookup(1061091668), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091657), StringResolver.Lookup(1061091755), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091713), StringResolver.Lookup(1061091813), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061091783), StringResolver.Lookup(1061091899), ParameterKind.Integer);
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// After the base read, this asks the device twice per index, once for each list, and
        /// collects property values from slots 1 to response.Count. Dictionary.Add throws for an
        /// index already in links, so this may fill an instance only once.
        /// </summary>
        protected override void LoadFromDevice(Func<IMessage, IMessage> send)
        {
            base.LoadFromDevice(send);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                var first = new List<int>();
                var second = new List<int>();

                IMessage request = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061091868));
                request.SetProperty(StringResolver.Lookup(1061051877), 0, index);
                IMessage response = send(request);
                Log(string.Format(StringResolver.Lookup(1061078720), request.Info.Id, response.Info.Id, index));
                Log(AddressConverter.Describe(response).ToString());
                // Slots are 1-based. A reply with Count 0 yields an empty list.
                for (int i = 1; i <= response.Count; i++)
                {
                    first.Add((int)response.GetProperty(StringResolver.Lookup(1061091963), i, typeof(int)));
                }

                request = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061091927));
                request.SetProperty(StringResolver.Lookup(1061051877), 0, index);
                response = send(request);
                Log(string.Format(StringResolver.Lookup(1061078720), request.Info.Id, response.Info.Id, index));
                Log(AddressConverter.Describe(response).ToString());
                for (int i = 1; i <= response.Count; i++)
                {
                    second.Add((int)response.GetProperty(StringResolver.Lookup(1061091963), i, typeof(int)));
                }

                // Both lists are stored even when empty. BuildWriteMessages then skips the empty
                // ones.
                links.Add(index, new ModuleLinks(first, second));
            }
        }

        /// <summary>
        /// Saves the base record first and uses the returned id in the closing clause. Each list
        /// fills exactly 10 numbered columns: shorter lists are padded with -1 and longer ones are
        /// cut at 10. Example: first list [4, 9] gives the parameters 4, 9 and eight -1 values.
        /// With no links for index + 1, all twenty columns get -1.
        /// </summary>
        protected override int SaveRecord(int index = 0)
        {
            int recordId = base.SaveRecord(index);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.Parameters.Clear();
                var sql = new StringBuilder(StringResolver.Lookup(1061092030));
                // The row index is 0-based and links are keyed 1-based, so row 0 reads links[1].
                if (links.ContainsKey(index + 1))
                {
                    ModuleLinks current = links[index + 1];
                    for (int i = 0; i < 10; i++)
                    {
                        sql.Append(string.Format(StringResolver.Lookup(1061091992), i + 1));
                        command.AddParameter(string.Format(StringResolver.Lookup(1061092072), i + 1), DbType.Int32).Value =
                            i < current.firstLinks.Count ? current.firstLinks[i] : -1;
                    }
                    for (int i = 0; i < 10; i++)
                    {
                        sql.Append(string.Format(StringResolver.Lookup(1061092032), i + 1));
                        command.AddParameter(string.Format(StringResolver.Lookup(1061092122), i + 1), DbType.Int32).Value =
                            i < current.secondLinks.Count ? current.secondLinks[i] : -1;
                    }
                }
                else
                {
                    for (int i = 0; i < 10; i++)
                    {
                        sql.Append(string.Format(StringResolver.Lookup(1061091992), i + 1));
                        command.AddParameter(string.Format(StringResolver.Lookup(1061092072), i + 1), DbType.Int32).Value = -1;
                        sql.Append(string.Format(StringResolver.Lookup(1061092032), i + 1));
                        command.AddParameter(string.Format(StringResolver.Lookup(1061092122), i + 1), DbType.Int32).Value = -1;
                    }
                }
                // Removes the trailing character left by the last appended fragment, so the
                // closing clause with the record id follows directly.
                sql.Remove(sql.Length - 1, 1);
                sql.Append(string.Format(StringResolver.Lookup(1061092218), recordId));
                command.CommandText = sql.ToString();
                command.ExecuteNonQuery();
            }
            return recordId;
        }

        /// <summary>
        /// After the base load, each index with a stored number triggers a query by that number and
        /// the operation id. Columns 1 to 10 of each list are read, skipping DBNull and the -1
        /// padding that SaveRecord writes, so a saved [4, 9] comes back as [4, 9]. Links are added
        /// only when at least one list is non-empty.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                // Parameter arrays are 0-based and the loop index is 1-based, hence index - 1. An
                // empty slot means no stored row, so that index is skipped.
                object number = GetValue(StringResolver.Lookup(1061030441), index - 1);
                if (number == null)
                {
                    continue;
                }
                Log(string.Format(StringResolver.Lookup(1061092180), number, operationId));
                using (IDbCommand command = owner.GetDbConnection().CreateCommand())
                {
                    command.CommandText = StringResolver.Lookup(1061092250);
                    command.Parameters.Clear();
                    command.AddParameter(StringResolver.Lookup(1061037538), DbType.Int32).Value = number;
                    command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                    // DataTable.Load consumes the reader, and the rows are then walked from the
                    // table.
                    IDataReader reader = command.ExecuteReader();
                    var table = new DataTable();
                    table.Load(reader);
                    foreach (DataRow row in table.Rows)
                    {
                        var first = new List<int>();
                        var second = new List<int>();
                        for (int i = 1; i <= 10; i++)
                        {
                            string firstColumn = string.Format(StringResolver.Lookup(1061092431), i);
                            if (row[firstColumn] != DBNull.Value && (int)row[firstColumn] != -1)
                            {
                                first.Add((int)row[firstColumn]);
                            }
                            string secondColumn = string.Format(StringResolver.Lookup(1061092517), i);
                            if (row[secondColumn] != DBNull.Value && (int)row[secondColumn] != -1)
                            {
                                second.Add((int)row[secondColumn]);
                            }
                        }
                        Log(string.Format(StringResolver.Lookup(1061092509), first.Count));
                        Log(string.Format(StringResolver.Lookup(1061092606), second.Count));
                        if (second.Count > 0 || first.Count > 0)
                        {
                            links.Add(index, new ModuleLinks(first, second));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// index is 0-based, so index + 1 is the schedule number sent to the device. With no links
        /// stored, two clear messages for that number are queued and nothing else. Otherwise each
        /// non-empty list becomes one message whose Count equals the list length and whose slots 1
        /// to n carry the values; an empty list adds no message.
        /// </summary>
        protected override void BuildWriteMessages(int index, List<IMessage> messages)
        {
            Log(StringResolver.Lookup(1061092568), (index + 1).ToString());
            if (!links.ContainsKey(index + 1))
            {
                IMessage clearFirst = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061092555));
                Log(StringResolver.Lookup(1061092651), clearFirst.Info.Id);
                clearFirst.SetProperty(StringResolver.Lookup(1061051877), 0, index + 1);
                messages.Add(clearFirst);
                Log(StringResolver.Lookup(1061092611), clearFirst.Info.Id);

                IMessage clearSecond = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061092707));
                Log(StringResolver.Lookup(1061092651), clearSecond.Info.Id);
                clearSecond.SetProperty(StringResolver.Lookup(1061051877), 0, index + 1);
                messages.Add(clearSecond);
                Log(StringResolver.Lookup(1061092611), clearSecond.Info.Id);
                return;
            }

            List<int> first = links[index + 1].firstLinks;
            List<int> second = links[index + 1].secondLinks;
            if (first.Count != 0)
            {
                IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061092683));
                Log(StringResolver.Lookup(1061092651), message.Info.Id);
                // Count is set to the list length before the 1-based slots are filled, so slot i +
                // 1 holds list element i.
                message.Count = first.Count;
                Log(StringResolver.Lookup(1061092778), message.Count.ToString());
                message.SetProperty(StringResolver.Lookup(1061051877), 0, index + 1);
                Log(StringResolver.Lookup(1061092764), first.Count.ToString());
                for (int i = 0; i < first.Count; i++)
                {
                    message.SetProperty(StringResolver.Lookup(1061091963), i + 1, first[i]);
                    Log(string.Format(StringResolver.Lookup(1061092857), i + 1, first[i]));
                }
                messages.Add(message);
                Log(StringResolver.Lookup(1061092927), message.Info.Id);
            }
            if (second.Count != 0)
            {
                IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061092887));
                Log(StringResolver.Lookup(1061092651), message.Info.Id);
                message.Count = second.Count;
                Log(StringResolver.Lookup(1061092778), message.Count.ToString());
                Log(StringResolver.Lookup(1061092990), second.Count.ToString());
                message.SetProperty(StringResolver.Lookup(1061051877), 0, index + 1);
                for (int i = 0; i < second.Count; i++)
                {
                    message.SetProperty(StringResolver.Lookup(1061091963), i + 1, second[i]);
                    Log(string.Format(StringResolver.Lookup(1061092857), i + 1, second[i]));
                }
                messages.Add(message);
                Log(StringResolver.Lookup(1061092927), message.Info.Id);
            }
        }
    }

    /// <summary>
    /// Covers partitions 1 to 48 in steps of 10. It refuses to dispatch while unarmed if any
    /// partition is assigned for the operation.
    /// </summary>
    private sealed class PartitionModule : ModuleBase
    {
        /// <summary>
        /// Set only by ExecuteRequest, from the Advanced-tier check. Defaults to false.
        /// </summary>
        private bool _isArmed;

        public PartitionModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061066954), StringResolver.Lookup(1061067040), StringResolver.Lookup(1061067015), StringResolver.Lookup(1061067134), CDC4Devices.Partition, 48)
        {
            firstIndex = 1;
            lastIndex = 48;
            stepName = StringResolver.Lookup(1061067116);
            stepSize = 10;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061067087), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061067187), StringResolver.Lookup(1061049600), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067174), StringResolver.Lookup(1061055226), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067159), StringResolver.Lookup(1061067140), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067253), StringResolver.Lookup(1061067238), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067242), StringResolver.Lookup(1061067226), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067211), StringResolver.Lookup(1061067323), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067309), StringResolver.Lookup(1061067293), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067278), StringResolver.Lookup(1061067390), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067360), StringResolver.Lookup(1061067344), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067329), StringResolver.Lookup(1061067441), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067427), StringResolver.Lookup(1061067411), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061067396), StringResolver.Lookup(1061067400), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067514), StringResolver.Lookup(1061067502), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067472), StringResolver.Lookup(1061067460), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067574), StringResolver.Lookup(1061067578), ParameterKind.Integer);
        }

        public bool IsArmed()
        {
            return _isArmed;
        }

        public void SetArmed(bool value)
        {
            _isArmed = value;
        }

        /// <summary>
        /// Queries the assigned indexes first. An unarmed module with at least one assigned row
        /// throws before any device traffic. An armed module, or an empty result, continues to the
        /// base dispatch.
        /// </summary>
        public override void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool writeAll, bool limited)
        {
            List<int> assigned = GetAssignedIndexes(operationId);
            if (!IsArmed() && assigned.Count != 0)
            {
                throw new AtsFaultException(StringResolver.Lookup(1061067564));
            }
            base.DispatchMessage(operationId, send, writeAll, limited);
        }

        /// <summary>
        /// Reads the first column of every row for the operation into a list. That column must hold
        /// int values for the cast to succeed.
        /// </summary>
        private List<int> GetAssignedIndexes(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061067698);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061067825), table.Rows.Count));
                var result = new List<int>();
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
                return result;
            }
        }

        /// <summary>
        /// Writes the index into the same property the index parameter was registered with.
        /// </summary>
        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061067087), 0, index);
            return true;
        }
    }

    /// <summary>
    /// Zones 1 to 32. The extended flag, chosen from the firmware minor version, adds four boolean
    /// parameters and makes CollectMessages build the primary message type instead of the secondary
    /// one.
    /// </summary>
    private sealed class ZoneModule : ModuleBase
    {
        private bool _extended;

        public ZoneModule(PanelPollingSession owner, bool extended)
            : base(owner, StringResolver.Lookup(1061042887), StringResolver.Lookup(1061043004), StringResolver.Lookup(1061042955), StringResolver.Lookup(1061043041), CDC4Devices.Zone, 32)
        {
            firstIndex = 1;
            lastIndex = 32;
            _extended = extended;
            stepName = StringResolver.Lookup(1061043008);
            stepSize = 5;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061043106), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061043112), StringResolver.Lookup(1061047476), ParameterKind.Text, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061043098), StringResolver.Lookup(1061042934), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061043084), StringResolver.Lookup(1061036685), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061042689), StringResolver.Lookup(1061052352), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061043197), StringResolver.Lookup(1061043180), ParameterKind.Integer, ParameterFlags.None, null);
            // The four extra booleans exist only in the extended layout, so a non-extended zone
            // never reads or writes them.
            if (extended)
            {
                AddParameter(StringResolver.Lookup(1061043167), StringResolver.Lookup(1061052398), ParameterKind.Boolean, ParameterFlags.None, null);
                AddParameter(StringResolver.Lookup(1061043148), StringResolver.Lookup(1061043250), ParameterKind.Boolean, ParameterFlags.None, null);
                AddParameter(StringResolver.Lookup(1061043256), StringResolver.Lookup(1061043240), ParameterKind.Boolean, ParameterFlags.None, null);
                AddParameter(StringResolver.Lookup(1061043224), StringResolver.Lookup(1061043211), ParameterKind.Boolean, ParameterFlags.None, null);
            }
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061043106), 0, index);
            return true;
        }

        /// <summary>
        /// Accepts either of two response ids, then requires a non-zero value in one numeric
        /// property.
        /// </summary>
        protected override bool IsMessageValid(IMessage message)
        {
            if (!message.Info.Id.Equals(StringResolver.Lookup(1061043326), StringComparison.InvariantCulture)
                && !message.Info.Id.Equals(StringResolver.Lookup(1061043283), StringComparison.InvariantCulture))
            {
                return false;
            }
            return (int)message.GetProperty(StringResolver.Lookup(1061036685), 0, typeof(int)) != 0;
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061043383);

        protected override string ClearResponseName => StringResolver.Lookup(1061043349);

        /// <summary>
        /// Same two-pass scheme as InputModule, without the index-16 exclusion. The first pass
        /// sends a message for each index 1 to 32 missing from the list. The second checks
        /// positions 0 to 31 that are in the list, logs each enabled/number pair, and sends a
        /// message for every disabled entry whose number is not 0.
        /// </summary>
        protected override void ApplyChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (!indexes.Contains(index))
                {
                    Log(string.Format(StringResolver.Lookup(1061043445), index));
                    IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061043412));
                    message.SetProperty(StringResolver.Lookup(1061042934), 0, index);
                    send(message);
                }
            }
            for (int position = firstIndex - 1; position < lastIndex; position++)
            {
                if (indexes.Contains(position))
                {
                    bool enabled = Convert.ToBoolean(GetValue(StringResolver.Lookup(1061042689), position));
                    int number = Convert.ToInt32(GetValue(StringResolver.Lookup(1061030441), position));
                    Log(string.Format(StringResolver.Lookup(1061043511), enabled, number));
                    if (!enabled && number != 0)
                    {
                        Log(string.Format(StringResolver.Lookup(1061043472), number));
                        IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061043412));
                        message.SetProperty(StringResolver.Lookup(1061042934), 0, number);
                        send(message);
                    }
                }
            }
        }

        /// <summary>
        /// Picks primaryId for the extended layout and secondaryId otherwise, fills the message
        /// from the stored parameters at this index, and queues it only if IsMessageValid accepts
        /// it.
        /// </summary>
        protected override void CollectMessages(int index, List<IMessage> messages)
        {
            IMessage message = _extended
                ? owner._messageFactory.CreateMessage(primaryId)
                : owner._messageFactory.CreateMessage(secondaryId);
            FillFromParameters(message, index);
            Log(string.Format(StringResolver.Lookup(1061043582), message.Info.Id));
            if (IsMessageValid(message))
            {
                messages.Add(message);
            }
        }
    }

    /// <summary>
    /// Holds one parameter's values for a module. Modules look the parameter up by Name. PropertyId
    /// is the message property it maps to, and Kind and Flags describe its type and role. The
    /// number of slots is fixed at construction. The tag is an optional fallback value that
    /// DoorModule stores when its lookup returns nothing.
    /// </summary>
    private sealed class ModuleParameter
    {
        public readonly string Name;
        public readonly string PropertyId;
        public readonly ParameterKind Kind;
        public readonly ParameterFlags Flags;
        private object _tag;
        private object[] _values;
        private int _size;

        /// <summary>
        /// Single-slot form: one null value and no tag.
        /// </summary>
        public ModuleParameter(string name, string propertyId, ParameterKind kind, ParameterFlags flags = ParameterFlags.None)
        {
            Name = name;
            Kind = kind;
            PropertyId = propertyId;
            Flags = flags;
            _values = new object[1];
            _size = 1;
            _tag = null;
        }

        /// <summary>
        /// Sized form: size slots, all null, and no tag.
        /// </summary>
        public ModuleParameter(string name, string propertyId, ParameterKind kind, int size, ParameterFlags flags = ParameterFlags.None)
        {
            Name = name;
            Kind = kind;
            PropertyId = propertyId;
            Flags = flags;
            _values = Enumerable.Repeat<object>(null, size).ToArray();
            _size = size;
            _tag = null;
        }

        /// <summary>
        /// Sized form with a tag, which GetTag returns unchanged.
        /// </summary>
        public ModuleParameter(string name, string propertyId, ParameterKind kind, int size, ParameterFlags flags, object tag)
        {
            Name = name;
            Kind = kind;
            PropertyId = propertyId;
            Flags = flags;
            _values = Enumerable.Repeat<object>(null, size).ToArray();
            _size = size;
            _tag = tag;
        }

        public int GetSize()
        {
            return _size;
        }

        public object GetTag()
        {
            return _tag;
        }

        /// <summary>
        /// Rejects a missing array, and an index at or beyond the length, with exceptions that name
        /// the parameter. A negative index still reaches the array and throws there.
        /// </summary>
        public void SetValue(object value, int index)
        {
            if (_values == null)
            {
                throw new NullReferenceException(string.Format(StringResolver.Lookup(1061090380), Name));
            }
            if (_values.Length <= index)
            {
                throw new IndexOutOfRangeException(string.Format(StringResolver.Lookup(1061090467), Name));
            }
            _values[index] = value;
        }

        /// <summary>
        /// No bounds check here: an out-of-range index throws the array's own
        /// IndexOutOfRangeException, and an empty slot returns null.
        /// </summary>
        public object GetValue(int index)
        {
            return _values[index];
        }
    }

    /// <summary>
    /// Access-time entries 1 to 100, with zero not allowed. Besides the base parameters, each entry
    /// has a set of up to 64 group flags and a set of time slots, each slot holding start and end
    /// minutes and day flags. Values come either from device replies in ParseResponse or from
    /// database rows in LoadRows and LoadGroups. SaveRecord saves them and FillFromParameters
    /// writes them back into messages.
    /// </summary>
    private sealed class AccessTimeModule : ModuleBase
    {
        /// <summary>
        /// Maps an entry key to its groups. Only groups whose flag is true are ever stored.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, bool>> _accessGroups = new Dictionary<int, Dictionary<int, bool>>();
        /// <summary>
        /// Maps an entry key to its time slots, each keyed by slot number.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, AccessRecord>> _records = new Dictionary<int, Dictionary<int, AccessRecord>>();

        public AccessTimeModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061092932), StringResolver.Lookup(1061093027), StringResolver.Lookup(1061092994), StringResolver.Lookup(1061093090), CDC4Devices.AccessTime, 100)
        {
            firstIndex = 1;
            lastIndex = 100;
            allowsZero = false;
            stepName = StringResolver.Lookup(1061093059);
            // This module registers a Record-flagged parameter before the parent and index
            // parameters. The index parameter uses the same property that FillMessage writes.
            AddParameter(StringResolver.Lookup(1061039333), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061041187), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061093167), StringResolver.Lookup(1061047476), ParameterKind.Text, ParameterFlags.None, null);
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061093140);

        protected override string ClearResponseName => StringResolver.Lookup(1061093244);

        /// <summary>
        /// Read requests carry only the start and count passed in by the caller.
        /// </summary>
        protected override IMessage CreateReadRequest(int start, int count)
        {
            Log(string.Format(StringResolver.Lookup(1061041882), requestName, start));
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061041187), 0, index);
            return true;
        }

        /// <summary>
        /// After the base parse, groups are stored under index + 1 and slots under index itself.
        /// For each slot 1 to Count, the start and end times are folded into minutes and eight day
        /// flags are copied. With Count 0 nothing is added to _records. A repeated slot for the
        /// same key throws on Add.
        /// </summary>
        protected override void ParseResponse(IMessage message, int index = 0)
        {
            base.ParseResponse(message, index);
            ReadGroups(message, index + 1);
            if (message.Count != 0)
            {
                if (!_records.ContainsKey(index))
                {
                    _records.Add(index, new Dictionary<int, AccessRecord>());
                }
                Dictionary<int, AccessRecord> entries = _records[index];
                for (int slot = 1; slot <= message.Count; slot++)
                {
                    var record = new AccessRecord();
                    record.startMinutes = ReadMinutes(message, StringResolver.Lookup(1061093190), StringResolver.Lookup(1061093298), slot);
                    record.endMinutes = ReadMinutes(message, StringResolver.Lookup(1061093292), StringResolver.Lookup(1061093277), slot);
                    record.isMonday = (bool)message.GetProperty(StringResolver.Lookup(1061093260), slot, typeof(bool));
                    record.isTuesday = (bool)message.GetProperty(StringResolver.Lookup(1061093375), slot, typeof(bool));
                    record.isWednesday = (bool)message.GetProperty(StringResolver.Lookup(1061093345), slot, typeof(bool));
                    record.isThursday = (bool)message.GetProperty(StringResolver.Lookup(1061093329), slot, typeof(bool));
                    record.isFriday = (bool)message.GetProperty(StringResolver.Lookup(1061093314), slot, typeof(bool));
                    record.isSaturday = (bool)message.GetProperty(StringResolver.Lookup(1061060661), slot, typeof(bool));
                    record.isSunday = (bool)message.GetProperty(StringResolver.Lookup(1061060646), slot, typeof(bool));
                    record.isHoliday = (bool)message.GetProperty(StringResolver.Lookup(1061060649), slot, typeof(bool));
                    entries.Add(slot, record);
                }
            }
        }

        /// <summary>
        /// Saves the base record, then the group set stored under index + 1, then the slots stored
        /// under index, all tied to the returned record id. Slots are renumbered by enumeration
        /// order: entries with keys 2 and 5 are saved as slots 1 and 2.
        /// </summary>
        protected override int SaveRecord(int index = 0)
        {
            Log(StringResolver.Lookup(1061060633) + index.ToString());
            int recordId = base.SaveRecord(index);
            if (_accessGroups.ContainsKey(index + 1))
            {
                SaveGroups(recordId, _accessGroups[index + 1], index);
            }
            if (_records.ContainsKey(index))
            {
                Dictionary<int, AccessRecord> entries = _records[index];
                if (entries.Count != 0)
                {
                    // Slot numbers come from the enumeration position, not from the stored keys.
                    Dictionary<int, AccessRecord>.KeyCollection keys = entries.Keys;
                    for (int i = 0; i < keys.Count; i++)
                    {
                        AccessRecord record = entries[keys.ElementAt(i)];
                        SaveAccessRecord(recordId, i + 1, record);
                    }
                }
            }
            return recordId;
        }

        /// <summary>
        /// Does nothing for an empty set. Otherwise it first runs one statement bound to the index
        /// and the key-field value at that index, then one statement per group whose flag is true,
        /// each with its own command.
        /// </summary>
        private void SaveGroups(int recordId, Dictionary<int, bool> groups, int index)
        {
            if (groups.Count == 0)
            {
                return;
            }
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061060719);
                command.AddParameter(StringResolver.Lookup(1061089559), DbType.Int32).Value = index;
                command.AddParameter(StringResolver.Lookup(1061060755), DbType.Int32).Value = GetValue(keyField, index);
                command.ExecuteNonQuery();
            }
            foreach (int group in groups.Keys)
            {
                if (groups[group])
                {
                    using (IDbCommand command = owner.GetDbConnection().CreateCommand())
                    {
                        command.CommandText = StringResolver.Lookup(1061060760);
                        command.AddParameter(StringResolver.Lookup(1061060912), DbType.Int32).Value = group;
                        command.AddParameter(StringResolver.Lookup(1061060755), DbType.Int32).Value = GetValue(keyField, index);
                        command.AddParameter(StringResolver.Lookup(1061089559), DbType.Int32).Value = index;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Checks group properties 1 to 64 at position 0 and keeps the true ones. An all-false
        /// reply stores nothing, so later lookups for this key find no entry. A key already present
        /// throws on Add.
        /// </summary>
        private void ReadGroups(IMessage message, int key)
        {
            var groups = new Dictionary<int, bool>();
            for (int group = 1; group <= 64; group++)
            {
                // Each property name is formatted with the group number 1 to 64.
                if ((bool)message.GetProperty(string.Format(StringResolver.Lookup(1061060899), group), 0, typeof(bool)))
                {
                    groups.Add(group, true);
                }
            }
            if (groups.Count != 0)
            {
                _accessGroups.Add(key, groups);
            }
        }

        /// <summary>
        /// Builds the statement from a fixed head, eleven fragments each formatted with the slot
        /// number, and a fixed tail, so the slot number selects the column set. It binds the two
        /// minute values, eight day flags and the record id. Example: slot 3 formats every fragment
        /// with 3.
        /// </summary>
        private void SaveAccessRecord(int recordId, int slot, AccessRecord record)
        {
            string sql = StringResolver.Lookup(1061060883)
                + string.Format(StringResolver.Lookup(1061060984), slot)
                + string.Format(StringResolver.Lookup(1061060946), slot)
                + string.Format(StringResolver.Lookup(1061061041), slot)
                + string.Format(StringResolver.Lookup(1061061012), slot)
                + string.Format(StringResolver.Lookup(1061061001), slot)
                + string.Format(StringResolver.Lookup(1061061100), slot)
                + string.Format(StringResolver.Lookup(1061061067), slot)
                + string.Format(StringResolver.Lookup(1061061164), slot)
                + string.Format(StringResolver.Lookup(1061061121), slot)
                + string.Format(StringResolver.Lookup(1061061218), slot)
                + string.Format(StringResolver.Lookup(1061061191), slot)
                + StringResolver.Lookup(1061061306);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = sql;
                command.AddParameter(StringResolver.Lookup(1061061269), DbType.Int32).Value = record.startMinutes;
                command.AddParameter(StringResolver.Lookup(1061061252), DbType.Int32).Value = record.endMinutes;
                command.AddParameter(StringResolver.Lookup(1061061365), DbType.Boolean).Value = record.isMonday;
                command.AddParameter(StringResolver.Lookup(1061061351), DbType.Boolean).Value = record.isTuesday;
                command.AddParameter(StringResolver.Lookup(1061061352), DbType.Boolean).Value = record.isWednesday;
                command.AddParameter(StringResolver.Lookup(1061061319), DbType.Boolean).Value = record.isThursday;
                command.AddParameter(StringResolver.Lookup(1061061431), DbType.Boolean).Value = record.isFriday;
                command.AddParameter(StringResolver.Lookup(1061061433), DbType.Boolean).Value = record.isSaturday;
                command.AddParameter(StringResolver.Lookup(1061061417), DbType.Boolean).Value = record.isSunday;
                command.AddParameter(StringResolver.Lookup(1061061403), DbType.Boolean).Value = record.isHoliday;
                command.AddParameter(StringResolver.Lookup(1061042077), DbType.Int32).Value = recordId;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// After the base load, reads all group rows for the operation and passes them to
        /// LoadGroups.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061061388);
                command.AddParameter(StringResolver.Lookup(1061060755), DbType.Int32).Value = operationId;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                LoadGroups(table);
            }
        }

        /// <summary>
        /// Each row adds one group under the row's number; a repeated group for the same number
        /// throws on Add. Groups loaded here are keyed by entry number, while ParseResponse keys
        /// them by position + 1.
        /// </summary>
        protected void LoadGroups(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                int group = (int)row[StringResolver.Lookup(1061061554)];
                int number = (int)row[StringResolver.Lookup(1061030441)];
                if (!_accessGroups.ContainsKey(number))
                {
                    _accessGroups.Add(number, new Dictionary<int, bool>());
                }
                _accessGroups[number].Add(group, true);
            }
            Log(string.Format(StringResolver.Lookup(1061061542), _accessGroups.Count));
        }

        /// <summary>
        /// Clears earlier slot data, then checks slots 1 to 8 of each row and keeps only those
        /// whose enabled column is true, keyed by the row's number. The casts need non-null column
        /// values.
        /// </summary>
        protected override void LoadRows(DataTable table)
        {
            base.LoadRows(table);
            _records.Clear();
            for (int rowIndex = 0; rowIndex < table.Rows.Count; rowIndex++)
            {
                DataRow row = table.Rows[rowIndex];
                int number = (int)row[StringResolver.Lookup(1061030441)];
                for (int slot = 1; slot <= 8; slot++)
                {
                    // A row with all eight enabled columns false adds nothing, so that number gets
                    // no entry in _records.
                    if ((bool)row[string.Format(StringResolver.Lookup(1061061534), slot)])
                    {
                        var record = new AccessRecord();
                        record.startMinutes = (int)row[string.Format(StringResolver.Lookup(1061061518), slot)];
                        record.endMinutes = (int)row[string.Format(StringResolver.Lookup(1061061627), slot)];
                        record.isMonday = (bool)row[string.Format(StringResolver.Lookup(1061061610), slot)];
                        record.isTuesday = (bool)row[string.Format(StringResolver.Lookup(1061061594), slot)];
                        record.isWednesday = (bool)row[string.Format(StringResolver.Lookup(1061061577), slot)];
                        record.isThursday = (bool)row[string.Format(StringResolver.Lookup(1061061670), slot)];
                        record.isFriday = (bool)row[string.Format(StringResolver.Lookup(1061061652), slot)];
                        record.isSaturday = (bool)row[string.Format(StringResolver.Lookup(1061061636), slot)];
                        record.isSunday = (bool)row[string.Format(StringResolver.Lookup(1061061746), slot)];
                        if (!_records.ContainsKey(number))
                        {
                            _records.Add(number, new Dictionary<int, AccessRecord>());
                        }
                        _records[number].Add(slot, record);
                    }
                }
            }
            Log(string.Format(StringResolver.Lookup(1061061730), _records.Count));
        }

        /// <summary>
        /// Fills the base properties, then the slots and groups for the entry number stored at this
        /// position. DivRem splits minutes back into hours and minutes: 510 becomes 8 and 30. Count
        /// is set to the slot total, or to 0 when the number has no slots, and only groups flagged
        /// true are set.
        /// </summary>
        protected override void FillFromParameters(IMessage message, int index = 0)
        {
            base.FillFromParameters(message, index);
            Log(string.Format(StringResolver.Lookup(1061061703), index));
            int number = Convert.ToInt32(GetValue(StringResolver.Lookup(1061030441), index));
            if (_records.ContainsKey(number))
            {
                Log(string.Format(StringResolver.Lookup(1061061810), number));
                Dictionary<int, AccessRecord> entries = _records[number];
                Dictionary<int, AccessRecord>.KeyCollection keys = entries.Keys;
                Log(string.Format(StringResolver.Lookup(1061061784), keys.Count, number));
                // Count equals the slot total so that message slots 1 to Count line up with the
                // records in enumeration order.
                message.Count = keys.Count;
                for (int slot = 1; slot <= keys.Count; slot++)
                {
                    Log(string.Format(StringResolver.Lookup(1061061856), keys.ElementAt(slot - 1), number));
                    AccessRecord record = entries[keys.ElementAt(slot - 1)];
                    int remainder;
                    message.SetProperty(StringResolver.Lookup(1061093190), slot, Math.DivRem(record.startMinutes, 60, out remainder));
                    message.SetProperty(StringResolver.Lookup(1061093298), slot, remainder);
                    message.SetProperty(StringResolver.Lookup(1061093292), slot, Math.DivRem(record.endMinutes, 60, out remainder));
                    message.SetProperty(StringResolver.Lookup(1061093277), slot, remainder);
                    message.SetProperty(StringResolver.Lookup(1061093260), slot, record.isMonday);
                    message.SetProperty(StringResolver.Lookup(1061093375), slot, record.isTuesday);
                    message.SetProperty(StringResolver.Lookup(1061093345), slot, record.isWednesday);
                    message.SetProperty(StringResolver.Lookup(1061093329), slot, record.isThursday);
                    message.SetProperty(StringResolver.Lookup(1061093314), slot, record.isFriday);
                    message.SetProperty(StringResolver.Lookup(1061060661), slot, record.isSaturday);
                    message.SetProperty(StringResolver.Lookup(1061060646), slot, record.isSunday);
                    message.SetProperty(StringResolver.Lookup(1061060649), slot, record.isHoliday);
                }
            }
            else
            {
                message.Count = 0;
            }
            // Groups are looked up by entry number, so groups stored by position + 1 are found
            // only when the two values coincide.
            if (_accessGroups.ContainsKey(number))
            {
                Log(string.Format(StringResolver.Lookup(1061061937), number));
                Dictionary<int, bool> groups = _accessGroups[number];
                foreach (int group in groups.Keys)
                {
                    if (groups[group])
                    {
                        Log(string.Format(StringResolver.Lookup(1061061904), group, number));
                        message.SetProperty(string.Format(StringResolver.Lookup(1061060899), group), 0, true);
                    }
                }
            }
        }

        /// <summary>
        /// Combines two message fields into total minutes: 8 and 30 give 510. No range check is
        /// made.
        /// </summary>
        private int ReadMinutes(IMessage message, string hoursProperty, string minutesProperty, int slot)
        {
            int hours = (int)message.GetProperty(hoursProperty, slot, typeof(int));
            int minutes = (int)message.GetProperty(minutesProperty, slot, typeof(int));
            return hours * 60 + minutes;
        }
    }

    /// <summary>
    /// Keypads 1 to 16, with the step size equal to the whole range. FillMessage writes the index
    /// into one property.
    /// </summary>
    private sealed class KeypadModule : ModuleBase
    {
        public KeypadModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061067798), StringResolver.Lookup(1061067785), StringResolver.Lookup(1061067884), StringResolver.Lookup(1061067840), CDC4Devices.Keypad, 16)
        {
            firstIndex = 1;
            lastIndex = 16;
            stepSize = 16;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061067949), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061067929), StringResolver.Lookup(1061067912), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061068006), StringResolver.Lookup(1061091382), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061067989), StringResolver.Lookup(1061067968), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061068071), StringResolver.Lookup(1061068051), ParameterKind.Integer);
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061068040);

        protected override string ClearResponseName => StringResolver.Lookup(1061068116);

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061068210), 0, index);
            return true;
        }
    }

    /// <summary>
    /// Wraps one command whose text is formatted from a table and a column name and prepared once;
    /// only its single Int32 parameter changes between runs. Call SetValue before each Execute.
    /// </summary>
    private sealed class PreparedCommand : DbCommandHolder
    {
        private readonly IDbDataParameter _idParameter;

        internal PreparedCommand(IDbConnection connection, string table, string column)
            : base(connection)
        {
            GetCommand().CommandText = string.Format(StringResolver.Lookup(1061043562), table, column);
            // Prepare is called before the parameter is added. The parameter object is kept in a
            // field, so each SetValue changes it in place for the next run.
            GetCommand().Prepare();
            _idParameter = GetCommand().CreateParameter();
            _idParameter.ParameterName = StringResolver.Lookup(1061043632);
            _idParameter.DbType = DbType.Int32;
            GetCommand().Parameters.Add(_idParameter);
        }

        internal void SetValue(int value)
        {
            _idParameter.Value = value;
        }

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery.
        /// </summary>
        internal int Execute()
        {
            return GetCommand().ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Single-record controller settings. Besides the registered parameters, it carries four
    /// values, a period and three enable flags. These are read from the device or the database,
    /// saved in an extra update after the base record, and written back with a read-modify-write in
    /// ApplyChanges.
    /// </summary>
    private sealed class ControllerSettings : ModuleCore
    {
        /// <summary>
        /// Defaults before any load are a period of 100 and three false flags.
        /// </summary>
        private int _period;
        private bool _isPrimaryEnabled;
        private bool _isSecondaryEnabled;
        private bool _isTertiaryEnabled;
        /// <summary>
        /// Fixed at construction from IsPanelSupported. It picks the mode value written when the
        /// device leaves the mode unset.
        /// </summary>
        private readonly bool _isSupported;
        private int _controllerId;
        private int _tableId;
        private int _sequence;

        public ControllerSettings(PanelPollingSession owner, bool isSupported)
            : base(owner, StringResolver.Lookup(1061061988), StringResolver.Lookup(1061061966), string.Empty, StringResolver.Lookup(1061062056), CDC4Devices.Controller)
        {
            // Record-flagged parameter. Its value at position 0 keys the extra query in
            // LoadFromDatabase.
            AddParameter(StringResolver.Lookup(1061062026), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061062137), StringResolver.Lookup(1061062097), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062089), StringResolver.Lookup(1061062182), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062188), StringResolver.Lookup(1061062148), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062268), StringResolver.Lookup(1061062248), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062209), StringResolver.Lookup(1061062334), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062295), StringResolver.Lookup(1061062285), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062383), StringResolver.Lookup(1061062350), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062435), StringResolver.Lookup(1061062428), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062513), StringResolver.Lookup(1061062483), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062577), StringResolver.Lookup(1061062556), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062653), StringResolver.Lookup(1061062633), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062592), StringResolver.Lookup(1061062693), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062661), StringResolver.Lookup(1061062755), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062726), StringResolver.Lookup(1061062835), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062816), StringResolver.Lookup(1061062813), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062794), StringResolver.Lookup(1061062884), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062878), StringResolver.Lookup(1061062856), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061062946), StringResolver.Lookup(1061062930), ParameterKind.Long);
            AddParameter(StringResolver.Lookup(1061062920), StringResolver.Lookup(1061063032), ParameterKind.Long);
            AddParameter(StringResolver.Lookup(1061063006), StringResolver.Lookup(1061062989), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061063100), StringResolver.Lookup(1061063082), ParameterKind.Integer);
            _period = 100;
            _isPrimaryEnabled = false;
            _isSupported = isSupported;
        }

        /// <summary>
        /// Set by both request methods from the panel's controller number. PrepareSave compares the
        /// stored id against this value.
        /// </summary>
        public int GetControllerId()
        {
            return _controllerId;
        }

        public void SetControllerId(int value)
        {
            _controllerId = value;
        }

        public int GetTableId()
        {
            return _tableId;
        }

        public void SetTableId(int value)
        {
            _tableId = value;
        }

        /// <summary>
        /// Holds the panel id. DeleteLinkedRecords uses it as the first value of its delete
        /// condition.
        /// </summary>
        public int GetSequence()
        {
            return _sequence;
        }

        internal void SetSequence(int value)
        {
            _sequence = value;
        }

        /// <summary>
        /// For the message type tested below, the current record is fetched from the device first.
        /// When the fetched text property is valid, it is copied into the outgoing message, so that
        /// property keeps the device's value. Other message types go straight to the base write.
        /// </summary>
        protected override void WriteMessage(IMessage message, Func<IMessage, IMessage> send)
        {
            if (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061061966), message.Info.Id))
            {
                IMessage current = send(owner._messageFactory.CreateMessage(StringResolver.Lookup(1061061988)));
                if (StringComparer.Ordinal.Equals(StringResolver.Lookup(1061061966), message.Info.Id)
                    && current.GetPropertyStatus(StringResolver.Lookup(1061047476), 0) == PropertyStatus.Valid)
                {
                    object name = current.GetProperty(StringResolver.Lookup(1061047476), 0, null);
                    message.SetProperty(StringResolver.Lookup(1061047476), 0, name);
                }
            }
            base.WriteMessage(message, send);
        }

        protected override void PrepareSave(int operationId)
        {
            // The stored value is converted to long before comparing; a different controller
            // id removes the linked records before the new id is saved.
            if (Convert.ToInt64(parameters[StringResolver.Lookup(1061063100)].GetValue(0)) != GetControllerId())
            {
                DeleteLinkedRecords(GetSequence(), ZENBEZADevices.Controller, operationId, owner.GetDbConnection().CreateCommand());
            }
            // Stored after the comparison, so the saved record always carries the current
            // controller id.
            SetValue(StringResolver.Lookup(1061063100), GetControllerId());
            base.PrepareSave(operationId);
        }

        /// <summary>
        /// After the base load, the controller id overwrites the stored id parameter. A second
        /// query by the record key then reads the four extra values from the first row; NULL
        /// columns become 0 for the period and false for the flags.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            SetValue(StringResolver.Lookup(1061063100), GetControllerId());
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                // The statement text joins fixed parts with this module's table name.
                command.CommandText = StringResolver.Lookup(1061063064) + tableName + StringResolver.Lookup(1061063116);
                command.AddParameter(StringResolver.Lookup(1061063213), DbType.Int32).Value = GetValue(StringResolver.Lookup(1061062026), 0);
                using (IDataReader reader = command.ExecuteReader())
                {
                    int periodOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061063186));
                    int primaryOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061063168));
                    int secondaryOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061063280));
                    int tertiaryOrdinal = reader.GetOrdinal(StringResolver.Lookup(1061063274));
                    reader.Read();
                    _period = !reader.IsDBNull(periodOrdinal) ? reader.GetInt32(periodOrdinal) : 0;
                    _isPrimaryEnabled = !reader.IsDBNull(primaryOrdinal) && reader.GetBoolean(primaryOrdinal);
                    _isSecondaryEnabled = !reader.IsDBNull(secondaryOrdinal) && reader.GetBoolean(secondaryOrdinal);
                    _isTertiaryEnabled = !reader.IsDBNull(tertiaryOrdinal) && reader.GetBoolean(tertiaryOrdinal);
                }
            }
        }

        /// <summary>
        /// After the base read, one more device request fills the four extra values. The casts
        /// require the reply to carry them as int and bool.
        /// </summary>
        protected override void LoadFromDevice(Func<IMessage, IMessage> send)
        {
            base.LoadFromDevice(send);
            IMessage request = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061063236));
            IMessage response = send(request);
            _period = (int)response.GetProperty(StringResolver.Lookup(1061063341), 0, typeof(int));
            _isPrimaryEnabled = (bool)response.GetProperty(StringResolver.Lookup(1061063301), 0, typeof(bool));
            _isSecondaryEnabled = (bool)response.GetProperty(StringResolver.Lookup(1061063421), 0, typeof(bool));
            _isTertiaryEnabled = (bool)response.GetProperty(StringResolver.Lookup(1061063383), 0, typeof(bool));
        }

        /// <summary>
        /// Fetches the current settings, overwrites the period and the three flags, fills the mode
        /// only if the device left it unset (5 for a supported firmware version, 1 otherwise), and
        /// sends the modified message back.
        /// </summary>
        protected override void ApplyChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
            IMessage request = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061063236));
            IMessage settings = send(request);
            settings.SetProperty(StringResolver.Lookup(1061063341), 0, _period);
            settings.SetProperty(StringResolver.Lookup(1061063301), 0, _isPrimaryEnabled);
            settings.SetProperty(StringResolver.Lookup(1061063421), 0, _isSecondaryEnabled);
            settings.SetProperty(StringResolver.Lookup(1061063383), 0, _isTertiaryEnabled);
            if (settings.GetPropertyStatus(StringResolver.Lookup(1061063361), 0) == PropertyStatus.Unset)
            {
                int mode = _isSupported ? 5 : 1;
                settings.SetProperty(StringResolver.Lookup(1061063361), 0, mode);
            }
            send(settings);
        }

        /// <summary>
        /// Saves the base record, then updates its four extra columns using the returned record id.
        /// </summary>
        protected override int SaveRecord(int index = 0)
        {
            int recordId = base.SaveRecord(index);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061063473) + tableName + StringResolver.Lookup(1061063459);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061063572), DbType.Int32).Value = _period;
                command.AddParameter(StringResolver.Lookup(1061063576), DbType.Boolean).Value = _isPrimaryEnabled;
                command.AddParameter(StringResolver.Lookup(1061063565), DbType.Boolean).Value = _isSecondaryEnabled;
                command.AddParameter(StringResolver.Lookup(1061063655), DbType.Boolean).Value = _isTertiaryEnabled;
                command.AddParameter(StringResolver.Lookup(1061063213), DbType.Int32).Value = recordId;
                command.ExecuteNonQuery();
            }
            return recordId;
        }

        protected override void ApplyExtraChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// Returns an empty list whatever it receives.
        /// </summary>
        protected override List<int> FilterIndexes(List<int> indexes)
        {
            return new List<int>();
        }

        /// <summary>
        /// Looks up a number from a table by operation id, formats a delete condition from the
        /// sequence, the numeric device type and that number, builds the delete statement, and runs
        /// it on the passed command. RelayModule and ActivationModule define a method with the same
        /// body.
        /// </summary>
        private static void DeleteLinkedRecords(int sequence, ZENBEZADevices device, int operationId, IDbCommand command)
        {
            int deviceType = (int)device;
            int number = (int)DBMgr.GetSingleValueFromTable(command, StringResolver.Lookup(1061063633), StringResolver.Lookup(1061038740), operationId, StringResolver.Lookup(1061030441));
            string condition = string.Format(StringResolver.Lookup(1061063622), sequence, deviceType, number);
            string sql = SqlCommandBuilder.BuildDeleteSQLCommand(StringResolver.Lookup(1061063708), condition);
            DBMgr.ModifyData(command, sql);
        }
    }

    /// <summary>
    /// Pairs the two link lists of one schedule index. The constructor stores the list objects it
    /// receives, replacing the empty lists from the field initializers, so later changes to those
    /// lists show up here.
    /// </summary>
    private sealed class ModuleLinks
    {
        public readonly List<int> firstLinks = new List<int>();
        public readonly List<int> secondLinks = new List<int>();

        public ModuleLinks(List<int> first, List<int> second)
        {
            firstLinks = first;
            secondLinks = second;
        }
    }

    private abstract partial class ModuleBase : ModuleCore
    {
        protected int lastResult;
        /// <summary>
        /// Optional step callbacks. They stay null unless a subclass assigns them, as DoorModule
        /// does with its two door methods.
        /// </summary>
        protected Action<int, Func<IMessage, IMessage>> singleStepAction;
        protected Action<int, Func<IMessage, IMessage>, bool> flaggedStepAction;
        /// <summary>
        /// Default index range is 1 to 8. The capacity constructor replaces lastIndex with the
        /// capacity, and many subclasses then set both bounds themselves.
        /// </summary>
        protected int firstIndex = 1;
        protected int lastIndex = 8;
        protected int stepSize = 1;

        /// <summary>
        /// Six-argument form: capacity is fixed at 8, and lastIndex keeps its default of 8.
        /// </summary>
        public ModuleBase(PanelPollingSession owner, string requestName, string responseIds, string caption, string tableName, CDC4Devices deviceType)
            : base(owner, requestName, responseIds, caption, tableName, deviceType, 8)
        {
            singleStepAction = null;
            flaggedStepAction = null;
        }

        /// <summary>
        /// Capacity form: lastIndex follows the capacity, for example 4 for a door module on module
        /// number 0.
        /// </summary>
        public ModuleBase(PanelPollingSession owner, string requestName, string responseIds, string caption, string tableName, CDC4Devices deviceType, int capacity)
            : base(owner, requestName, responseIds, caption, tableName, deviceType, capacity)
        {
            singleStepAction = null;
            flaggedStepAction = null;
            lastIndex = capacity;
        }
    }

    /// <summary>
    /// Single tracker record with its own read request. Dispatch fails while unlocked if tracker
    /// rows exist for the operation.
    /// </summary>
    private sealed class TrackerModule : ModuleCore
    {
        private static int _sharedCounter;
        /// <summary>
        /// Defaults to false. In the code shown, only ExecuteRequest sets it.
        /// </summary>
        private bool _isLocked;

        public TrackerModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061079694), StringResolver.Lookup(1061079780), null, StringResolver.Lookup(1061079746), CDC4Devices.Tracker)
        {
            AddParameter(StringResolver.Lookup(1061039333), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061079849), StringResolver.Lookup(1061079811), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061079910), StringResolver.Lookup(1061079893), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061079885), StringResolver.Lookup(1061079969), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061079950), StringResolver.Lookup(1061080039), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080025), StringResolver.Lookup(1061080116), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080111), StringResolver.Lookup(1061080088), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080165), StringResolver.Lookup(1061080145), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080141), StringResolver.Lookup(1061080252), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080235), StringResolver.Lookup(1061080218), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080201), StringResolver.Lookup(1061080295), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080277), StringResolver.Lookup(1061080260), ParameterKind.Byte, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080371), StringResolver.Lookup(1061080362), ParameterKind.Byte, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080321), StringResolver.Lookup(1061080442), ParameterKind.Byte, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080403), StringResolver.Lookup(1061080389), ParameterKind.Text, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080502), StringResolver.Lookup(1061080507), ParameterKind.Byte, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080493), StringResolver.Lookup(1061080466), ParameterKind.Byte, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080452), StringResolver.Lookup(1061080575), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080544), StringResolver.Lookup(1061080518), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061080625), StringResolver.Lookup(1061080592), ParameterKind.Boolean, ParameterFlags.None, null);
        }

        public static int GetSharedCounter()
        {
            return _sharedCounter;
        }

        public bool IsLocked()
        {
            return _isLocked;
        }

        public void SetLocked(bool value)
        {
            _isLocked = value;
        }

        /// <summary>
        /// The flag is checked first, so the database query runs only for an unlocked tracker. One
        /// row is enough to throw.
        /// </summary>
        public override void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool writeAll, bool limited)
        {
            if (!IsLocked() && HasRecords(operationId))
            {
                throw new AtsFaultException(CultureResources.GetString(StringResolver.Lookup(1061080584)));
            }
            base.DispatchMessage(operationId, send, writeAll, limited);
        }

        /// <summary>
        /// Ignores start and count: every read request carries the same three fixed values, 1, 1
        /// and 10.
        /// </summary>
        protected override IMessage CreateReadRequest(int start, int count)
        {
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061080575), 0, 1);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, 1);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, 10);
            return message;
        }

        protected override void ApplyExtraChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
        }

        protected override List<int> FilterIndexes(List<int> indexes)
        {
            return new List<int>();
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// True when the query returns at least one row. Only the first row is read.
        /// </summary>
        private bool HasRecords(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061080687);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    return reader.Read();
                }
            }
        }
    }

    /// <summary>
    /// Link entries 1 to 64 for one controller index. The index is stored in the module and added
    /// to every select, read request, write message and clear message. Record numbers are offset by
    /// the controller index, so links of different controllers do not collide.
    /// </summary>
    private sealed class ControllerLinkModule : ModuleBase
    {
        private int _controllerIndex;

        public ControllerLinkModule(PanelPollingSession owner, int controllerIndex)
            : base(owner, StringResolver.Lookup(1061090457), StringResolver.Lookup(1061090535), StringResolver.Lookup(1061090501), StringResolver.Lookup(1061090620), CDC4Devices.ControllerLink, 64)
        {
            _controllerIndex = controllerIndex;
            firstIndex = 1;
            lastIndex = 64;
            stepName = StringResolver.Lookup(1061090587);
            stepSize = 2;
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051877), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061090686), StringResolver.Lookup(1061055330), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061090668), StringResolver.Lookup(1061090648), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061090632), StringResolver.Lookup(1061090733), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061090694), StringResolver.Lookup(1061090809), ParameterKind.Integer, ParameterFlags.None, null);
            // The controller index is stored into the number parameter at construction, before any
            // load.
            SetValue(StringResolver.Lookup(1061030441), _controllerIndex);
        }

        /// <summary>
        /// Two query shapes: one filtered by controller index, the other also by device type. Both
        /// bind the key field's value at position 0 under the name prefix plus the key name.
        /// </summary>
        protected override void PrepareSelectCommand(IDbCommand command, bool byOwnerOnly)
        {
            string keyName = GetKeyName();
            if (byOwnerOnly)
            {
                Log(StringResolver.Lookup(1061089030));
                command.CommandText = string.Format(StringResolver.Lookup(1061090774), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _controllerIndex;
            }
            else
            {
                Log(string.Format(StringResolver.Lookup(1061089170), deviceType));
                command.CommandText = string.Format(StringResolver.Lookup(1061090835), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _controllerIndex;
            }
            command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
        }

        /// <summary>
        /// Reads the first column of each matching row as an existing index. Rows match by key
        /// value, device type and controller index.
        /// </summary>
        protected override List<int> GetExistingIndexes()
        {
            string keyName = GetKeyName();
            var result = new List<int>();
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061091104) + keyName + StringResolver.Lookup(1061089586);
                command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089559), DbType.Int32).Value = _controllerIndex;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061089562), tableName, table.Rows.Count));
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
            }
            return result;
        }

        protected override IMessage CreateReadRequest(int start, int count)
        {
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            // Every read request names the controller, followed by the caller's start and count.
            message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        /// <summary>
        /// Record number = controller index × 100 + link number; controller 3, link 7 gives 307.
        /// With at most 64 links, neighbouring controllers never share a number.
        /// </summary>
        protected override void SetRecordNumber(int number)
        {
            base.SetRecordNumber(_controllerIndex * 100 + number);
        }

        /// <summary>
        /// Writes the controller and link index into the properties used by the two registered
        /// index parameters.
        /// </summary>
        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
            message.SetProperty(StringResolver.Lookup(1061055330), 0, index);
            return true;
        }

        /// <summary>
        /// Sends the clear message only when a step name is set, and always tags it with this
        /// controller index.
        /// </summary>
        protected override void SendClearMessage(Func<IMessage, IMessage> send)
        {
            if (!string.IsNullOrEmpty(stepName))
            {
                Log(StringResolver.Lookup(1061089639), stepName);
                IMessage message = owner._messageFactory.CreateMessage(stepName);
                message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
                send(message);
            }
        }
    }

    /// <summary>
    /// Relay entries 1 to 10, read with a fixed type value of 3. The allowed values restrict one
    /// integer parameter: values outside the set are reset to 0 when loading and before saving, and
    /// a reset before saving also deletes linked records once.
    /// </summary>
    private sealed class RelayModule : ModuleBase
    {
        /// <summary>
        /// Set by the caller before dispatch. Null or empty turns the filtering off.
        /// </summary>
        private int[] _allowedValues;
        /// <summary>
        /// Panel id set by ExecuteRequest. It is the first value in the delete condition.
        /// </summary>
        private int _controllerTarget;

        public RelayModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061063692), StringResolver.Lookup(1061065950), string.Empty, StringResolver.Lookup(1061066018), CDC4Devices.Relay, 10)
        {
            firstIndex = 1;
            lastIndex = 10;
            allowsZero = false;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061063868), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061065991), StringResolver.Lookup(1061066098), ParameterKind.Text);
            AddParameter(StringResolver.Lookup(1061066093), StringResolver.Lookup(1061066055), ParameterKind.Integer);
        }

        /// <summary>
        /// Both the log and the message use the fixed type 3. ActivationModule sends the same
        /// request name with 2, and StatusModule uses the base read request.
        /// </summary>
        protected override IMessage CreateReadRequest(int start, int count)
        {
            Log(string.Format(StringResolver.Lookup(1061066161), requestName, start, 3));
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061066231), 0, 3);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        /// <summary>
        /// Updates one column of an existing row, matching on the owner and number parameters at
        /// this position, and returns the affected row count.
        /// </summary>
        protected override int UpdateRecord(int index)
        {
            string sql = StringResolver.Lookup(1061063473) + tableName + StringResolver.Lookup(1061066215);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = sql;
                command.AddParameter(StringResolver.Lookup(1061066265), DbType.Int32).Value = GetValue(StringResolver.Lookup(1061066093), index);
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = GetValue(StringResolver.Lookup(1061038740), index);
                command.AddParameter(StringResolver.Lookup(1061037538), DbType.Int32).Value = GetValue(StringResolver.Lookup(1061030441), index);
                int affected = command.ExecuteNonQuery();
                Log(string.Format(StringResolver.Lookup(1061066354), affected));
                return affected;
            }
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// Rejects a reply whose text property is empty. Any non-empty text is accepted.
        /// </summary>
        protected override bool IsMessageValid(IMessage message)
        {
            if (string.IsNullOrEmpty(message.GetProperty(StringResolver.Lookup(1061066098), 0, typeof(string)).ToString()))
            {
                Log(StringResolver.Lookup(1061066344));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only when an allowed set exists and is non-empty. Each non-null value is
        /// converted to int and set to 0 if not allowed. Example with {0, 2}: stored [2, 1, null,
        /// 5] becomes [2, 0, null, 0] and triggers one delete. On any exception, the message and
        /// the first slot are logged and the exception is rethrown; base.PrepareSave runs only on
        /// success.
        /// </summary>
        protected override void PrepareSave(int operationId)
        {
            try
            {
                if (GetAllowedValues() != null && GetAllowedValues().Length != 0)
                {
                    bool changed = false;
                    ModuleParameter target = parameters[StringResolver.Lookup(1061066093)];
                    // Every slot of the parameter is checked, up to its fixed size.
                    for (int size = target.GetSize(), i = 0; i < size; i++)
                    {
                        if (target.GetValue(i) != null)
                        {
                            int value = Convert.ToInt32(target.GetValue(i));
                            if (!GetAllowedValues().Contains(value))
                            {
                                changed = true;
                                SetValue(StringResolver.Lookup(1061066093), i, 0);
                            }
                        }
                    }
                    if (changed)
                    {
                        // Runs at most once, even when several slots were reset.
                        DeleteLinkedRecords(GetControllerTarget(), ZENBEZADevices.Controller, operationId, owner.GetDbConnection().CreateCommand());
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                Log(parameters[StringResolver.Lookup(1061066093)].GetValue(0).ToString());
                throw;
            }
            base.PrepareSave(operationId);
        }

        /// <summary>
        /// Same normalisation as PrepareSave, applied after loading, but without deleting anything.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            if (GetAllowedValues() != null && GetAllowedValues().Length != 0)
            {
                ModuleParameter target = parameters[StringResolver.Lookup(1061066093)];
                for (int size = target.GetSize(), i = 0; i < size; i++)
                {
                    if (target.GetValue(i) != null)
                    {
                        int value = Convert.ToInt32(target.GetValue(i));
                        if (!GetAllowedValues().Contains(value))
                        {
                            SetValue(StringResolver.Lookup(1061066093), i, 0);
                        }
                    }
                }
            }
        }

        private static void DeleteLinkedRecords(int target, ZENBEZADevices device, int operationId, IDbCommand command)
        {
            int deviceType = (int)device;
            int number = (int)DBMgr.GetSingleValueFromTable(command, StringResolver.Lookup(1061063633), StringResolver.Lookup(1061038740), operationId, StringResolver.Lookup(1061030441));
            string condition = string.Format(StringResolver.Lookup(1061063622), target, deviceType, number);
            string sql = SqlCommandBuilder.BuildDeleteSQLCommand(StringResolver.Lookup(1061063708), condition);
            DBMgr.ModifyData(command, sql);
        }

        public int[] GetAllowedValues()
        {
            return _allowedValues;
        }

        /// <summary>
        /// Keeps the given array itself; later changes to it affect filtering.
        /// </summary>
        public void SetAllowedValues(int[] values)
        {
            _allowedValues = values;
        }

        public int GetControllerTarget()
        {
            return _controllerTarget;
        }

        internal void SetControllerTarget(int value)
        {
            _controllerTarget = value;
        }
    }

    /// <summary>
    /// Dated entries 1 to 100. For each entry number it keeps a start date, an end date, a minutes
    /// value and an all-day flag. These are filled from the database in LoadFromDatabase or from
    /// device replies in ParseResponse, then saved in SaveRecord and written out in
    /// FillFromParameters. Every map is keyed by the entry number, and each number may be added
    /// only once.
    /// </summary>
    private sealed class TimestampModule : ModuleBase
    {
        private readonly Dictionary<int, DateTime> _startDates;
        private readonly Dictionary<int, DateTime> _endDates;
        private readonly Dictionary<int, int> _minutes;
        private readonly Dictionary<int, bool> _isAllDay;

        public TimestampModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061070227), StringResolver.Lookup(1061070324), StringResolver.Lookup(1061070293), StringResolver.Lookup(1061070391), CDC4Devices.Timestamp, 100)
        {
            firstIndex = 1;
            lastIndex = 100;
            stepName = StringResolver.Lookup(1061070354);
            stepSize = 6;
            // Record id parameter. LoadFromDatabase reads it per position to find each entry's
            // rows.
            AddParameter(StringResolver.Lookup(1061039333), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061070448), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061070433), StringResolver.Lookup(1061070416), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061070400), StringResolver.Lookup(1061070527), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061070509), StringResolver.Lookup(1061070489), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061070580), StringResolver.Lookup(1061083697), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070564), StringResolver.Lookup(1061070547), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070528), StringResolver.Lookup(1061093260), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070643), StringResolver.Lookup(1061093375), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070629), StringResolver.Lookup(1061070613), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070597), StringResolver.Lookup(1061093329), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070710), StringResolver.Lookup(1061093314), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070713), StringResolver.Lookup(1061060661), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070698), StringResolver.Lookup(1061060646), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070685), StringResolver.Lookup(1061070670), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061070783), StringResolver.Lookup(1061070762), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061070724), StringResolver.Lookup(1061070834), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061070831), StringResolver.Lookup(1061070815), ParameterKind.Integer);
            _startDates = new Dictionary<int, DateTime>();
            _endDates = new Dictionary<int, DateTime>();
            _minutes = new Dictionary<int, int>();
            _isAllDay = new Dictionary<int, bool>();
        }

        protected override IMessage CreateReadRequest(int start, int count)
        {
            Log(string.Format(StringResolver.Lookup(1061070798), requestName, start, count));
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061070448), 0, index);
            return true;
        }

        /// <summary>
        /// For each position with a record id, reads that record's rows and stores the dates, the
        /// minutes (0 when NULL) and the all-day flag (false when NULL). The date columns must be
        /// non-null for the casts.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                object recordId = GetValue(StringResolver.Lookup(1061039333), index - 1);
                if (recordId == null)
                {
                    continue;
                }
                Log(string.Format(StringResolver.Lookup(1061070873), recordId));
                using (IDbCommand command = owner.GetDbConnection().CreateCommand())
                {
                    command.CommandText = StringResolver.Lookup(1061070950);
                    command.Parameters.Clear();
                    command.AddParameter(StringResolver.Lookup(1061031448), DbType.Int32).Value = Convert.ToInt32(recordId);
                    IDataReader reader = command.ExecuteReader();
                    var table = new DataTable();
                    table.Load(reader);
                    if (table.Rows.Count != 0)
                    {
                        Log(string.Format(StringResolver.Lookup(1061070994), table.Rows.Count));
                        foreach (DataRow row in table.Rows)
                        {
                            int number = (int)row[StringResolver.Lookup(1061030441)];
                            _startDates.Add(number, (DateTime)row[StringResolver.Lookup(1061071075)]);
                            _endDates.Add(number, (DateTime)row[StringResolver.Lookup(1061071059)]);
                            int minutes = row[StringResolver.Lookup(1061071045)] == DBNull.Value ? 0 : (int)row[StringResolver.Lookup(1061071045)];
                            _minutes.Add(number, minutes);
                            bool allDay = row[StringResolver.Lookup(1061071157)] != DBNull.Value && (bool)row[StringResolver.Lookup(1061071157)];
                            _isAllDay.Add(number, allDay);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the start date from day, month and year. The end date is read only when the
        /// reply's end flag is true; otherwise it equals the start. An hour of 255 marks an all-day
        /// entry, and its minutes are kept as sent. Any other hour is folded into total minutes, so
        /// 7 and 45 give 465. An impossible date makes the DateTime constructor throw.
        /// </summary>
        protected override void ParseResponse(IMessage message, int index = 0)
        {
            base.ParseResponse(message, index);
            int number = Convert.ToInt32(GetKeyParameter().GetValue(index));
            Log(string.Format(StringResolver.Lookup(1061071140), number));
            int day = (int)message.GetProperty(StringResolver.Lookup(1061071119), 0, typeof(int));
            int month = (int)message.GetProperty(StringResolver.Lookup(1061071231), 0, typeof(int));
            int year = (int)message.GetProperty(StringResolver.Lookup(1061071213), 0, typeof(int));
            _startDates.Add(number, new DateTime(year, month, day));
            if ((bool)message.GetProperty(StringResolver.Lookup(1061070547), 0, typeof(bool)))
            {
                int endDay = (int)message.GetProperty(StringResolver.Lookup(1061071196), 0, typeof(int));
                int endMonth = (int)message.GetProperty(StringResolver.Lookup(1061071182), 0, typeof(int));
                int endYear = (int)message.GetProperty(StringResolver.Lookup(1061071294), 0, typeof(int));
                _endDates.Add(number, new DateTime(endYear, endMonth, endDay));
            }
            else
            {
                _endDates.Add(number, new DateTime(year, month, day));
            }
            int hours = (int)message.GetProperty(StringResolver.Lookup(1061071279), 0, typeof(int));
            int minutes = (int)message.GetProperty(StringResolver.Lookup(1061071262), 0, typeof(int));
            if (hours == 255)
            {
                _isAllDay.Add(number, true);
                _minutes.Add(number, minutes);
                return;
            }
            _isAllDay.Add(number, false);
            _minutes.Add(number, hours * 60 + minutes);
        }

        /// <summary>
        /// Saves the base record. If the key parameter has no value at this index, nothing else is
        /// written. Otherwise the four values for that number are bound and the row with the
        /// returned record id is updated; every map must hold the number, or the indexer throws.
        /// </summary>
        protected override int SaveRecord(int index = 0)
        {
            int recordId = base.SaveRecord(index);
            ModuleParameter keyParameter = GetKeyParameter();
            if (keyParameter != null && keyParameter.GetValue(index) == null)
            {
                Log(string.Format(StringResolver.Lookup(1061071243), (index + 1).ToString()));
                return recordId;
            }
            int number = Convert.ToInt32(keyParameter.GetValue(index));
            Log(string.Format(StringResolver.Lookup(1061071315), number));
            string sql = string.Format(StringResolver.Lookup(1061071417), tableName);
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = sql;
                command.AddParameter(StringResolver.Lookup(1061071544), DbType.DateTime).Value = _startDates[number];
                command.AddParameter(StringResolver.Lookup(1061071511), DbType.DateTime).Value = _endDates[number];
                command.AddParameter(StringResolver.Lookup(1061071512), DbType.Int32).Value = _minutes[number];
                command.AddParameter(StringResolver.Lookup(1061071607), DbType.Boolean).Value = _isAllDay[number];
                command.AddParameter(StringResolver.Lookup(1061042077), DbType.Int32).Value = recordId;
                command.ExecuteNonQuery();
            }
            return recordId;
        }

        /// <summary>
        /// Reverse of ParseResponse. End-date fields are filled only when the message's end flag is
        /// already true. For timed entries the minutes are split into hours and minutes: 465
        /// becomes 7 and 45. All-day entries send 255 as the hour and the stored minutes modulo 60,
        /// so a stored 30 is sent as 30.
        /// </summary>
        protected override void FillFromParameters(IMessage message, int index = 0)
        {
            base.FillFromParameters(message, index);
            int number = (int)GetKeyParameter().GetValue(index);
            message.SetProperty(StringResolver.Lookup(1061071119), 0, _startDates[number].Day);
            message.SetProperty(StringResolver.Lookup(1061071231), 0, _startDates[number].Month);
            message.SetProperty(StringResolver.Lookup(1061071213), 0, _startDates[number].Year);
            if ((bool)message.GetProperty(StringResolver.Lookup(1061070547), 0, typeof(bool)))
            {
                message.SetProperty(StringResolver.Lookup(1061071196), 0, _endDates[number].Day);
                message.SetProperty(StringResolver.Lookup(1061071182), 0, _endDates[number].Month);
                message.SetProperty(StringResolver.Lookup(1061071294), 0, _endDates[number].Year);
            }
            TimeSpan time = TimeSpan.FromMinutes(_minutes[number]);
            if (_isAllDay[number])
            {
                message.SetProperty(StringResolver.Lookup(1061071279), 0, 255);
                message.SetProperty(StringResolver.Lookup(1061071262), 0, time.Minutes);
                return;
            }
            message.SetProperty(StringResolver.Lookup(1061071279), 0, time.Hours);
            message.SetProperty(StringResolver.Lookup(1061071262), 0, time.Minutes);
        }
    }

    private abstract partial class ModuleCore
    {
        protected readonly PanelPollingSession owner;
        /// <summary>
        /// parameters holds the regular parameters by name. extraParameters holds those added
        /// through AddExtraParameter.
        /// </summary>
        protected readonly Dictionary<string, ModuleParameter> parameters;
        protected readonly Dictionary<string, ModuleParameter> extraParameters;
        protected readonly List<string> names;
        protected readonly string requestName;
        /// <summary>
        /// Response ids from the constructor's split. secondaryId is null when only one id was
        /// given.
        /// </summary>
        protected readonly string primaryId;
        protected readonly string secondaryId;
        protected readonly string caption;
        /// <summary>
        /// Not readonly, unlike the other names. Subclasses assign it in their constructors, and it
        /// stays null when they do not.
        /// </summary>
        protected string stepName;
        protected readonly string tableName;
        /// <summary>
        /// 1 for the six-argument constructor, otherwise the value passed in.
        /// </summary>
        protected readonly int capacity;
        protected readonly CDC4Devices deviceType;

        /// <summary>
        /// Classes here that derive straight from ModuleCore override all three methods. The
        /// ModuleBase subclasses here override only FillMessage.
        /// </summary>
        protected abstract bool FillMessage(int index, IMessage message);

        protected abstract void ApplyExtraChanges(List<int> indexes, Func<IMessage, IMessage> send);

        protected abstract List<int> FilterIndexes(List<int> indexes);

        /// <summary>
        /// allowsZero starts true, and several modules turn it off. keyField names the parent
        /// parameter; modules that pass keyField and those that pass the same lookup directly
        /// register the same name.
        /// </summary>
        protected bool allowsZero = true;
        protected string keyField = StringResolver.Lookup(1061038740);

        /// <summary>
        /// Splits responseIds on '|'. With two or more parts, the first two are trimmed and become
        /// the primary and secondary ids, and further parts are ignored. With one part, the whole
        /// string is used untrimmed and secondaryId is null. Example: 'A | B' gives 'A' and 'B'.
        /// Capacity is fixed at 1.
        /// </summary>
        public ModuleCore(PanelPollingSession owner, string requestName, string responseIds, string caption, string tableName, CDC4Devices deviceType)
        {
            this.owner = owner;
            parameters = new Dictionary<string, ModuleParameter>();
            extraParameters = new Dictionary<string, ModuleParameter>();
            names = new List<string>();
            this.requestName = requestName;
            string[] ids = responseIds.Split('|');
            if (ids.Length > 1)
            {
                primaryId = ids[0].Trim();
                secondaryId = ids[1].Trim();
            }
            else
            {
                primaryId = responseIds;
                secondaryId = null;
            }
            this.caption = caption;
            this.tableName = tableName;
            capacity = 1;
            this.deviceType = deviceType;
        }

        /// <summary>
        /// Same as the six-argument form, except that the capacity comes from the caller.
        /// </summary>
        public ModuleCore(PanelPollingSession owner, string requestName, string responseIds, string caption, string tableName, CDC4Devices deviceType, int capacity)
        {
            this.owner = owner;
            parameters = new Dictionary<string, ModuleParameter>();
            extraParameters = new Dictionary<string, ModuleParameter>();
            names = new List<string>();
            this.requestName = requestName;
            string[] ids = responseIds.Split('|');
            if (ids.Length > 1)
            {
                primaryId = ids[0].Trim();
                secondaryId = ids[1].Trim();
            }
            else
            {
                primaryId = responseIds;
                secondaryId = null;
            }
            this.caption = caption;
            this.tableName = tableName;
            this.capacity = capacity;
            this.deviceType = deviceType;
        }
    }

    private sealed partial class DoorModule : ModuleBase
    {
        /// <summary>
        /// _moduleNumber decides the name parameter layout. The four flags are set by the caller
        /// before dispatch and default to false.
        /// </summary>
        private int _moduleNumber;
        private bool _isEnabled;
        private bool _isLinked;
        private bool _isTimed;
        private bool _isAlarmed;

        /// <summary>
        /// Capacity comes from the caller, 4 or 8 in this file. For module number 0 the name text
        /// parameter is a regular one; for any other number it is registered as an extra parameter.
        /// The constructor also installs both door step callbacks.
        /// </summary>
        public DoorModule(PanelPollingSession owner, int capacity, int moduleNumber)
            : base(owner, StringResolver.Lookup(1061043620), StringResolver.Lookup(1061043610), string.Empty, StringResolver.Lookup(1061043696), CDC4Devices.Door, capacity)
        {
            _moduleNumber = moduleNumber;
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051610), ParameterKind.Integer, ParameterFlags.Index, null);
            if (_moduleNumber == 0)
            {
                AddParameter(StringResolver.Lookup(1061043664), StringResolver.Lookup(1061043649), ParameterKind.Text);
            }
            else
            {
                AddExtraParameter(StringResolver.Lookup(1061043664), StringResolver.Lookup(1061043649), ParameterKind.Text);
            }
            AddParameter(StringResolver.Lookup(1061043761), StringResolver.Lookup(1061049600), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061043746), StringResolver.Lookup(1061043729), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061043727), StringResolver.Lookup(1061043835), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061043792), StringResolver.Lookup(1061043786), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061043885), StringResolver.Lookup(1061043846), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061043960), StringResolver.Lookup(1061043935), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061044018), StringResolver.Lookup(1061044008), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061043979), StringResolver.Lookup(1061044065), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061044042), StringResolver.Lookup(1061044143), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061044215), StringResolver.Lookup(1061044205), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061044160), StringResolver.Lookup(1061077029), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061076999), StringResolver.Lookup(1061077105), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077097), StringResolver.Lookup(1061077061), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077182), StringResolver.Lookup(1061077143), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077133), StringResolver.Lookup(1061077220), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077208), StringResolver.Lookup(1061077302), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077282), StringResolver.Lookup(1061077279), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077258), StringResolver.Lookup(1061077346), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077326), StringResolver.Lookup(1061077413), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077402), StringResolver.Lookup(1061077495), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077482), StringResolver.Lookup(1061077465), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077553), StringResolver.Lookup(1061077549), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077507), StringResolver.Lookup(1061077618), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077600), StringResolver.Lookup(1061077592), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077694), StringResolver.Lookup(1061077674), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077637), StringResolver.Lookup(1061077758), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077740), StringResolver.Lookup(1061077727), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077698), StringResolver.Lookup(1061077818), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077776), StringResolver.Lookup(1061077878), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061077856), StringResolver.Lookup(1061077829), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077938), StringResolver.Lookup(1061077933), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077894), StringResolver.Lookup(1061078015), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061077975), StringResolver.Lookup(1061077953), ParameterKind.Boolean);
            // Of the modules shown, only this one assigns the step callbacks.
            singleStepAction = ApplyToDoors;
            flaggedStepAction = ApplyToDoorsWithFlag;
        }

        public bool IsEnabled()
        {
            return _isEnabled;
        }

        public void SetEnabled(bool value)
        {
            _isEnabled = value;
        }

        public bool IsLinked()
        {
            return _isLinked;
        }

        public void SetLinked(bool value)
        {
            _isLinked = value;
        }

        public bool IsTimed()
        {
            return _isTimed;
        }

        public void SetTimed(bool value)
        {
            _isTimed = value;
        }

        internal bool IsAlarmed()
        {
            return _isAlarmed;
        }

        internal void SetAlarmed(bool value)
        {
            _isAlarmed = value;
        }

        /// <summary>
        /// For each door index that has records in the operation, dispatches its loop module and,
        /// when linked, its controller-link and reader-link modules. Only the first door with
        /// records passes true as the third argument; every later door passes false.
        /// </summary>
        public void ApplyToDoors(int operationId, Func<IMessage, IMessage> send)
        {
            bool started = false;
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (CountRecords(operationId, index) != 0)
                {
                    // !started is true only until the first door with records has been dispatched.
                    new LoopModule(owner, index).DispatchMessage(operationId, send, !started);
                    if (IsLinked())
                    {
                        new ControllerLinkModule(owner, index).DispatchMessage(operationId, send, !started);
                        new ReaderLinkModule(owner, index).DispatchMessage(operationId, send, !started);
                    }
                    started = true;
                }
            }
        }

        /// <summary>
        /// Two guards come first: door records need the timed flag and lift records need the
        /// alarmed flag, or a localized fault is thrown before any device traffic. With the linked
        /// flag set, the device is then scanned for door and lift numbers, and some numbers are
        /// deleted on the device before the base dispatch.
        /// </summary>
        public override void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool writeAll, bool limited)
        {
            if (!IsTimed() && HasDoorRecords(operationId))
            {
                throw new AtsFaultException(CultureResources.GetString(StringResolver.Lookup(1061078079)));
            }
            if (!IsAlarmed() && HasLiftRecords(operationId))
            {
                throw new AtsFaultException(CultureResources.GetString(StringResolver.Lookup(1061078044)));
            }
            Log(string.Format(StringResolver.Lookup(1061078119), IsLinked()));
            if (IsLinked())
            {
                // Door and lift numbers known to the database for this operation.
                List<int> doors = GetDoorIndexes(operationId);
                List<int> lifts = GetLiftIndexes(operationId);
                Log(string.Format(StringResolver.Lookup(1061078107), doors.Count, lifts.Count));
                var kinds = new Dictionary<int, DoorKind>();
                var obsolete = new List<int>();
                ReadDoorKinds(send, kinds);
                Log(string.Format(StringResolver.Lookup(1061078193), kinds.Keys.Count));
                // A number is queued for deletion in three cases: the database lists it as a door
                // and the device reports a door; the database lists it as a lift and the device
                // reports a lift; or the database lists it in neither. The cases exclude each
                // other, so each number is queued at most once. Example: doors {1, 2}, lifts {3}
                // and device {1: Door, 3: Door, 4: Lift} queue 1 and 4.
                foreach (int number in kinds.Keys)
                {
                    DoorKind kind = kinds[number];
                    Log(string.Format(StringResolver.Lookup(1061078174), number, kind));
                    if (doors.Contains(number) && kind == DoorKind.Door)
                    {
                        Log(string.Format(StringResolver.Lookup(1061078261), number));
                        obsolete.Add(number);
                    }
                    if (lifts.Contains(number) && kind == DoorKind.Lift)
                    {
                        Log(string.Format(StringResolver.Lookup(1061078219), number));
                        obsolete.Add(number);
                    }
                    if (!lifts.Contains(number) && !doors.Contains(number))
                    {
                        Log(string.Format(StringResolver.Lookup(1061078273), number));
                        obsolete.Add(number);
                    }
                }
                // Deletions go out before the base dispatch writes the remaining doors.
                DeleteDoors(obsolete, send);
            }
            base.DispatchMessage(operationId, send, writeAll, limited);
        }

        /// <summary>
        /// True when the query for this operation yields at least one row.
        /// </summary>
        private bool HasDoorRecords(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061078364);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    return reader.Read();
                }
            }
        }

        /// <summary>
        /// Returns the first column of every door row, cast to int; GetLiftIndexes does the same
        /// for lift rows.
        /// </summary>
        private List<int> GetDoorIndexes(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061078508);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061078543), table.Rows.Count));
                var result = new List<int>();
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
                return result;
            }
        }

        private List<int> GetLiftIndexes(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061078648);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061078543), table.Rows.Count));
                var result = new List<int>();
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
                return result;
            }
        }

        /// <summary>
        /// Sends one message per queued number through WriteMessage, each carrying a fixed type
        /// value of 3 and the door number.
        /// </summary>
        private void DeleteDoors(List<int> numbers, Func<IMessage, IMessage> send)
        {
            foreach (int number in numbers)
            {
                Log(string.Format(StringResolver.Lookup(1061078683), number));
                IMessage message = owner._messageFactory.CreateMessage(StringResolver.Lookup(1061078761));
                message.SetProperty(StringResolver.Lookup(1061031579), 0, 3);
                message.SetProperty(StringResolver.Lookup(1061051610), 0, number);
                WriteMessage(message, send);
            }
        }

        /// <summary>
        /// Scans from firstIndex, passing lastIndex as the count argument on every request. A reply
        /// of the module's own type advances the index by one. A multi-part reply is split, and the
        /// index jumps to the last part's key value plus one. A status reply with status 1 ends the
        /// scan, and any other status throws. Any other reply throws with the request, index and
        /// reply details. kinds.Add throws on a repeated number, so each number may be reported
        /// only once.
        /// </summary>
        private List<int> ReadDoorKinds(Func<IMessage, IMessage> send, Dictionary<int, DoorKind> kinds)
        {
            var result = new List<int>();
            ModuleParameter keyParameter = GetKeyParameter();
            int index = firstIndex;
            while (index <= lastIndex)
            {
                IMessage request = CreateReadRequest(index, lastIndex);
                IMessage response = send(request);
                Log(string.Format(StringResolver.Lookup(1061078720), request.Info.Id, response.Info.Id, index));
                // An invalid reply is only logged here. The id checks below still decide what
                // happens next.
                if (!response.Valid)
                {
                    Log(AddressConverter.Describe(response).ToString());
                }
                // The secondary id is tested only when one exists.
                if (primaryId.Equals(response.Info.Id) || secondaryId != null && secondaryId.Equals(response.Info.Id))
                {
                    int? door = GetDoorNumber(response);
                    if (door.HasValue)
                    {
                        kinds.Add(door.Value, DoorKind.Door);
                    }
                    door = GetLiftNumber(response);
                    if (door.HasValue)
                    {
                        kinds.Add(door.Value, DoorKind.Lift);
                    }
                    index++;
                }
                else if (response.Info.Id.Equals(StringResolver.Lookup(1061036088)))
                {
                    // A reply with this id is split into single messages, and each part is handled
                    // like a direct reply.
                    IMessage[] parts = ClassicControlPanel.Split(response).ToArray();
                    string label = StringResolver.Lookup(1061078803);
                    int partCount = parts.Length;
                    Log(label, partCount.ToString());
                    foreach (IMessage part in parts)
                    {
                        int? door = GetDoorNumber(part);
                        if (door.HasValue)
                        {
                            kinds.Add(door.Value, DoorKind.Door);
                        }
                        door = GetLiftNumber(part);
                        if (door.HasValue)
                        {
                            kinds.Add(door.Value, DoorKind.Lift);
                        }
                        // The index follows each part's key in turn, so after the loop it holds
                        // the last part's key.
                        index = (int)part.GetProperty(keyParameter.PropertyId, 0, typeof(int));
                    }
                    index++;
                }
                else if (response.Info.Id.Equals(StringResolver.Lookup(1061078886)))
                {
                    int status = (int)response.GetProperty(StringResolver.Lookup(1061078874), 0, typeof(int));
                    Log(string.Format(StringResolver.Lookup(1061078859), request.Info.Id, response.Info.Id, status));
                    // Any status other than 1 aborts the scan, with the reply id and status
                    // attached to the exception data.
                    if (status != 1)
                    {
                        Exception error = new AtsFaultException(StringResolver.Lookup(1061078932));
                        error.Data.Add(StringResolver.Lookup(1061030396), response.Info.Id);
                        error.Data.Add(StringResolver.Lookup(1061030381), status.ToString());
                        throw error;
                    }
                    // A status of 1 ends the scan.
                    index = lastIndex + 1;
                }
                else
                {
                    throw new AtsFaultException(StringResolver.Lookup(1061030313))
                    {
                        Data =
                        {
                            { StringResolver.Lookup(1061079012), request.Info.Id },
                            { StringResolver.Lookup(1061078998), index.ToString() },
                            { StringResolver.Lookup(1061030396), response.Info.Id },
                            { StringResolver.Lookup(1061079002), primaryId },
                            { StringResolver.Lookup(1061030381), AddressConverter.Format(response) }
                        }
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// A message yields a door number only if one of its properties passes IsDoorProperty and
        /// the type property is 0. GetLiftNumber expects 1 in the same property, matching the
        /// DoorKind values.
        /// </summary>
        private int? GetDoorNumber(IMessage message)
        {
            Log(string.Format(StringResolver.Lookup(1061079095), message.Info.Id));
            if (message.Info.Properties.Any(IsDoorProperty)
                && (int)message.GetProperty(StringResolver.Lookup(1061049600), 0, typeof(int)) == 0)
            {
                return (int?)message.GetProperty(StringResolver.Lookup(1061051610), 0, typeof(int));
            }
            return null;
        }

        private int? GetLiftNumber(IMessage message)
        {
            Log(string.Format(StringResolver.Lookup(1061079095), message.Info.Id));
            if (message.Info.Properties.Any(IsLiftProperty)
                && (int)message.GetProperty(StringResolver.Lookup(1061049600), 0, typeof(int)) == 1)
            {
                return (int?)message.GetProperty(StringResolver.Lookup(1061051610), 0, typeof(int));
            }
            return null;
        }

        /// <summary>
        /// Same walk as ApplyToDoors, but every door gets the enabled flag as the third argument
        /// and the caller's flag as the fourth.
        /// </summary>
        public void ApplyToDoorsWithFlag(int operationId, Func<IMessage, IMessage> send, bool flag)
        {
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                if (CountRecords(operationId, index) != 0)
                {
                    new LoopModule(owner, index).DispatchMessage(operationId, send, IsEnabled(), flag);
                    if (IsLinked())
                    {
                        new ControllerLinkModule(owner, index).DispatchMessage(operationId, send, IsEnabled(), flag);
                        new ReaderLinkModule(owner, index).DispatchMessage(operationId, send, IsEnabled(), flag);
                    }
                }
            }
        }

        /// <summary>
        /// Every index may be written.
        /// </summary>
        protected override bool CanWrite(int index)
        {
            return true;
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// Handles only the name parameter; this override leaves all other parameters untouched.
        /// The value is fetched by a scalar query formatted with the row's owner and number. When
        /// the result is null or DBNull and the parameter has a tag, the tag is stored instead.
        /// With no tag, the raw result, possibly DBNull, is stored.
        /// </summary>
        protected override void LoadParameter(ModuleParameter parameter, DataRow row, int index)
        {
            if (parameter.Name == StringResolver.Lookup(1061043664))
            {
                using (IDbCommand command = owner.GetDbConnection().CreateCommand())
                {
                    object ownerValue = row[StringResolver.Lookup(1061038740)];
                    object numberValue = row[StringResolver.Lookup(1061030441)];
                    command.CommandText = string.Format(StringResolver.Lookup(1061079077), ownerValue, numberValue);
                    object value = command.ExecuteScalar();
                    if (value == null || value == DBNull.Value)
                    {
                        if (parameter.GetTag() != null)
                        {
                            parameter.SetValue(parameter.GetTag(), index);
                            return;
                        }
                    }
                    parameter.SetValue(value, index);
                }
            }
        }

        /// <summary>
        /// Returns an SQL fragment only for the name parameter, formatted with its value and the
        /// owner and number at this index. Single quotes in the value are doubled, and a null value
        /// becomes empty text. Every other parameter contributes an empty string.
        /// </summary>
        protected override string BuildParameterSql(ModuleParameter parameter, Dictionary<string, ModuleParameter> allParameters, int index)
        {
            if (parameter.Name == StringResolver.Lookup(1061043664))
            {
                object ownerValue = allParameters[keyField].GetValue(index);
                object numberValue = allParameters[StringResolver.Lookup(1061030441)].GetValue(index);
                object raw = parameter.GetValue(index);
                string value = raw != null ? raw.ToString().Replace("'", "''") : string.Empty;
                return string.Empty + string.Format(StringResolver.Lookup(1061079177), value, ownerValue, numberValue);
            }
            return string.Empty;
        }

        private bool HasLiftRecords(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061079374);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    return reader.Read();
                }
            }
        }

        /// <summary>
        /// These numeric values match the type property tested in GetDoorNumber (0) and
        /// GetLiftNumber (1).
        /// </summary>
        internal enum DoorKind
        {
            Door = 0,
            Lift = 1,
        }
    }

    /// <summary>
    /// Status entries 1 to 10, with zero excluded. They use the request name shared with
    /// RelayModule and ActivationModule, but their own response id, table and parameter set.
    /// FillMessage adds nothing.
    /// </summary>
    private sealed class StatusModule : ModuleBase
    {
        public StatusModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061063692), StringResolver.Lookup(1061063780), string.Empty, StringResolver.Lookup(1061063768), CDC4Devices.Status, 10)
        {
            firstIndex = 1;
            lastIndex = 10;
            allowsZero = false;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061063868), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061063850), StringResolver.Lookup(1061063835), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061063820), StringResolver.Lookup(1061080575), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061063933), StringResolver.Lookup(1061063906), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061063895), StringResolver.Lookup(1061063879), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061063991), StringResolver.Lookup(1061063973), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061063955), StringResolver.Lookup(1061063939), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061064054), StringResolver.Lookup(1061064035), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061064018), StringResolver.Lookup(1061064013), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064120), StringResolver.Lookup(1061064082), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064075), StringResolver.Lookup(1061064175), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064129), StringResolver.Lookup(1061064227), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064206), StringResolver.Lookup(1061064295), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064272), StringResolver.Lookup(1061064369), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064337), StringResolver.Lookup(1061064435), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064404), StringResolver.Lookup(1061064392), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064491), StringResolver.Lookup(1061064461), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064559), StringResolver.Lookup(1061064513), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064609), StringResolver.Lookup(1061064581), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064674), StringResolver.Lookup(1061064669), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064757), StringResolver.Lookup(1061064749), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064708), StringResolver.Lookup(1061064826), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064799), StringResolver.Lookup(1061064884), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064851), StringResolver.Lookup(1061064951), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064940), StringResolver.Lookup(1061077465), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064901), StringResolver.Lookup(1061065020), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061064978), StringResolver.Lookup(1061064968), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061065069), StringResolver.Lookup(1061065029), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061065127), StringResolver.Lookup(1061065092), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061065185), StringResolver.Lookup(1061065177), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065264), StringResolver.Lookup(1061065257), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061041158), StringResolver.Lookup(1061041271), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065217), StringResolver.Lookup(1061065340), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065303), StringResolver.Lookup(1061065281), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065403), StringResolver.Lookup(1061065375), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065458), StringResolver.Lookup(1061065448), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065410), StringResolver.Lookup(1061065522), ParameterKind.Text);
            AddParameter(StringResolver.Lookup(1061065518), StringResolver.Lookup(1061065498), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065590), StringResolver.Lookup(1061065571), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065552), StringResolver.Lookup(1061065548), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065639), StringResolver.Lookup(1061065617), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065610), StringResolver.Lookup(1061065698), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065690), StringResolver.Lookup(1061065674), ParameterKind.Text);
            AddParameter(StringResolver.Lookup(1061065786), StringResolver.Lookup(1061065750), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065730), StringResolver.Lookup(1061065831), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065818), StringResolver.Lookup(1061065911), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065892), StringResolver.Lookup(1061065873), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061065870), StringResolver.Lookup(1061065958), ParameterKind.Boolean);
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }
    }

    /// <summary>
    /// Card entries 1 to 16 in steps of 4, with their own clear request and response names.
    /// FillMessage writes the index into the property used by the index parameter.
    /// </summary>
    private sealed class CardModule : ModuleBase
    {
        public CardModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061068197), StringResolver.Lookup(1061068176), StringResolver.Lookup(1061068171), StringResolver.Lookup(1061068263), CDC4Devices.Card, 16)
        {
            firstIndex = 1;
            lastIndex = 16;
            stepName = StringResolver.Lookup(1061068229);
            stepSize = 4;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061068349), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061068320), StringResolver.Lookup(1061068307), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068303), StringResolver.Lookup(1061068415), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068399), StringResolver.Lookup(1061068352), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068454), StringResolver.Lookup(1061068416), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068514), StringResolver.Lookup(1061068480), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068579), StringResolver.Lookup(1061068562), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068545), StringResolver.Lookup(1061068646), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068635), StringResolver.Lookup(1061068729), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068698), StringResolver.Lookup(1061068796), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068766), StringResolver.Lookup(1061068863), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068846), StringResolver.Lookup(1061068815), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068898), StringResolver.Lookup(1061068866), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061068989), StringResolver.Lookup(1061068958), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069051), StringResolver.Lookup(1061069022), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069105), StringResolver.Lookup(1061069099), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069059), StringResolver.Lookup(1061069158), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069150), StringResolver.Lookup(1061069242), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069214), StringResolver.Lookup(1061069310), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069267), StringResolver.Lookup(1061069254), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069374), StringResolver.Lookup(1061069335), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069327), StringResolver.Lookup(1061069409), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069381), StringResolver.Lookup(1061069499), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069456), StringResolver.Lookup(1061069450), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069539), StringResolver.Lookup(1061069507), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069607), StringResolver.Lookup(1061069568), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069664), StringResolver.Lookup(1061069645), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069742), StringResolver.Lookup(1061069701), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069819), StringResolver.Lookup(1061069787), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069885), StringResolver.Lookup(1061069841), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069940), StringResolver.Lookup(1061069922), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069917), StringResolver.Lookup(1061069899), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069990), StringResolver.Lookup(1061069972), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061069967), StringResolver.Lookup(1061070077), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061070056), StringResolver.Lookup(1061070022), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061070129), StringResolver.Lookup(1061070127), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061041158), StringResolver.Lookup(1061041271), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061070106), StringResolver.Lookup(1061070203), ParameterKind.Boolean, ParameterFlags.None, null);
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061070169);

        protected override string ClearResponseName => StringResolver.Lookup(1061070269);

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061068349), 0, index);
            return true;
        }
    }

    private sealed partial class SensorModule : ModuleBase
    {
        /// <summary>
        /// Per-key byte lists kept beside the parameters. Both maps start empty in the constructor.
        /// </summary>
        private readonly Dictionary<int, List<byte>> _primaryBytes;
        private readonly Dictionary<int, List<byte>> _secondaryBytes;

        /// <summary>
        /// Capacity is 4 or 8 from the caller, and zero indexes are excluded. Parameters with an
        /// empty property id have no message property and carry a tag of -1; one integer parameter
        /// carries a tag of 0.
        /// </summary>
        public SensorModule(PanelPollingSession owner, int capacity)
            : base(owner, StringResolver.Lookup(1061039225), StringResolver.Lookup(1061039192), StringResolver.Lookup(1061039271), StringResolver.Lookup(1061039239), CDC4Devices.Sensor, capacity)
        {
            allowsZero = false;
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061039333), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051610), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061039340), StringResolver.Lookup(1061039323), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039306), StringResolver.Lookup(1061039416), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039382), StringResolver.Lookup(1061039361), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039482), StringResolver.Lookup(1061039445), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061039424), StringResolver.Lookup(1061039527), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039511), StringResolver.Lookup(1061039501), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039612), StringResolver.Lookup(1061039575), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039554), StringResolver.Lookup(1061039676), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039638), StringResolver.Lookup(1061039616), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039727), StringResolver.Lookup(1061039705), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039806), StringResolver.Lookup(1061039763), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061039859), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039865), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039855), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039829), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039835), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039809), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039927), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039932), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039905), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039894), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039899), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            AddParameter(StringResolver.Lookup(1061039872), string.Empty, ParameterKind.Integer, ParameterFlags.None, -1);
            _primaryBytes = new Dictionary<int, List<byte>>();
            _secondaryBytes = new Dictionary<int, List<byte>>();
        }
    }

    /// <summary>
    /// System entries with a capacity given by the caller. Dispatch fails when the enabled flag is
    /// false and system rows exist for the operation.
    /// </summary>
    private sealed class SystemModule : ModuleBase
    {
        private bool _isEnabled;

        public SystemModule(PanelPollingSession owner, int capacity)
            : base(owner, StringResolver.Lookup(1061080800), StringResolver.Lookup(1061080772), string.Empty, StringResolver.Lookup(1061080889), CDC4Devices.System, capacity)
        {
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051610), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061080839), StringResolver.Lookup(1061080840), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061080952), StringResolver.Lookup(1061080914), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061080911), StringResolver.Lookup(1061080997), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061080966), StringResolver.Lookup(1061081085), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081052), StringResolver.Lookup(1061081142), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081123), StringResolver.Lookup(1061081113), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081210), StringResolver.Lookup(1061081169), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081264), StringResolver.Lookup(1061081258), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081223), StringResolver.Lookup(1061081341), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081310), StringResolver.Lookup(1061081397), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081364), StringResolver.Lookup(1061081358), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081467), StringResolver.Lookup(1061081425), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081522), StringResolver.Lookup(1061081513), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081480), StringResolver.Lookup(1061081570), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081563), StringResolver.Lookup(1061081649), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081618), StringResolver.Lookup(1061081609), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081704), StringResolver.Lookup(1061081665), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081785), StringResolver.Lookup(1061081758), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081854), StringResolver.Lookup(1061081812), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081906), StringResolver.Lookup(1061081902), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081881), StringResolver.Lookup(1061081969), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061081940), StringResolver.Lookup(1061081933), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082030), StringResolver.Lookup(1061082008), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082097), StringResolver.Lookup(1061082071), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082056), StringResolver.Lookup(1061082159), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082126), StringResolver.Lookup(1061082237), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082207), StringResolver.Lookup(1061082190), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082272), StringResolver.Lookup(1061082271), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082353), StringResolver.Lookup(1061082336), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082306), StringResolver.Lookup(1061082417), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082387), StringResolver.Lookup(1061082370), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082468), StringResolver.Lookup(1061082451), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082549), StringResolver.Lookup(1061082532), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061082502), StringResolver.Lookup(1061082616), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082584), StringResolver.Lookup(1061082662), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082638), StringResolver.Lookup(1061082733), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082803), StringResolver.Lookup(1061082773), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082869), StringResolver.Lookup(1061082835), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082939), StringResolver.Lookup(1061082906), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061082976), StringResolver.Lookup(1061082946), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061083042), StringResolver.Lookup(1061083008), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061083112), StringResolver.Lookup(1061083191), ParameterKind.Integer);
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        public bool IsEnabled()
        {
            return _isEnabled;
        }

        public void SetEnabled(bool value)
        {
            _isEnabled = value;
        }

        /// <summary>
        /// The flag is checked first, so the row query runs only when the module is disabled.
        /// </summary>
        public override void DispatchMessage(int operationId, Func<IMessage, IMessage> send, bool writeAll, bool limited)
        {
            if (!IsEnabled() && HasRecords(operationId))
            {
                throw new AtsFaultException(CultureResources.GetString(StringResolver.Lookup(1061083165)));
            }
            base.DispatchMessage(operationId, send, writeAll, limited);
        }

        /// <summary>
        /// True when the query for this operation returns at least one row.
        /// </summary>
        private bool HasRecords(int operationId)
        {
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061083262);
                command.Parameters.Clear();
                command.AddParameter(StringResolver.Lookup(1061035999), DbType.Int32).Value = operationId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    return reader.Read();
                }
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as ControllerLinkModule, for reader links: 64 entries per
    /// controller index, the same query shapes, record numbering of index × 100 + number, and
    /// controller-tagged messages. Its constructor assigns no step name.
    /// </summary>
    private sealed class ReaderLinkModule : ModuleBase
    {
        private int _controllerIndex;

        public ReaderLinkModule(PanelPollingSession owner, int controllerIndex)
            : base(owner, StringResolver.Lookup(1061091165), StringResolver.Lookup(1061091258), StringResolver.Lookup(1061091207), StringResolver.Lookup(1061091325), CDC4Devices.ReaderLink, 64)
        {
            _controllerIndex = controllerIndex;
            firstIndex = 1;
            lastIndex = 64;
            stepSize = 2;
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061051877), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061090686), StringResolver.Lookup(1061055330), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061091291), StringResolver.Lookup(1061091382), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061091365), StringResolver.Lookup(1061091353), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061091441), StringResolver.Lookup(1061091411), ParameterKind.Integer, ParameterFlags.None, null);
            SetValue(StringResolver.Lookup(1061030441), _controllerIndex);
        }

        protected override void PrepareSelectCommand(IDbCommand command, bool byOwnerOnly)
        {
            string keyName = GetKeyName();
            if (byOwnerOnly)
            {
                Log(StringResolver.Lookup(1061089030));
                command.CommandText = string.Format(StringResolver.Lookup(1061090774), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _controllerIndex;
            }
            else
            {
                Log(string.Format(StringResolver.Lookup(1061089170), deviceType));
                command.CommandText = string.Format(StringResolver.Lookup(1061090835), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _controllerIndex;
            }
            command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
        }

        protected override List<int> GetExistingIndexes()
        {
            string keyName = GetKeyName();
            var result = new List<int>();
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061091104) + keyName + StringResolver.Lookup(1061089586);
                command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089559), DbType.Int32).Value = _controllerIndex;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061089562), tableName, table.Rows.Count));
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
            }
            return result;
        }

        protected override void SetRecordNumber(int number)
        {
            // Controller 2, reader link 5 gives record number 205.
            base.SetRecordNumber(_controllerIndex * 100 + number);
        }

        protected override IMessage CreateReadRequest(int start, int count)
        {
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
            message.SetProperty(StringResolver.Lookup(1061055330), 0, index);
            return true;
        }

        protected override void SendClearMessage(Func<IMessage, IMessage> send)
        {
            if (!string.IsNullOrEmpty(stepName))
            {
                Log(StringResolver.Lookup(1061089639), stepName);
                IMessage message = owner._messageFactory.CreateMessage(stepName);
                message.SetProperty(StringResolver.Lookup(1061051877), 0, _controllerIndex);
                send(message);
            }
        }
    }

    /// <summary>
    /// Labels 1 to 32 in steps of 16, with their own clear request and response names. FillMessage
    /// writes the index into one property.
    /// </summary>
    private sealed class LabelModule : ModuleBase
    {
        public LabelModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061066400), StringResolver.Lookup(1061066372), StringResolver.Lookup(1061066488), StringResolver.Lookup(1061066461), CDC4Devices.Label, 32)
        {
            firstIndex = 1;
            lastIndex = 32;
            stepSize = 16;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061066555), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061066536), StringResolver.Lookup(1061066520), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061066615), StringResolver.Lookup(1061066599), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061066591), StringResolver.Lookup(1061090648), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061066575), StringResolver.Lookup(1061066683), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061066643), StringResolver.Lookup(1061066624), ParameterKind.Integer);
        }

        protected override string ClearRequestName => StringResolver.Lookup(1061066726);

        protected override string ClearResponseName => StringResolver.Lookup(1061066691);

        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061066786), 0, index);
            return true;
        }
    }

    /// <summary>
    /// Panel-level record with only the parent parameter and one text parameter. Its SaveRecord
    /// runs its own statement before calling the base save.
    /// </summary>
    private sealed class SaveModule : ModuleCore
    {
        public SaveModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061071589), StringResolver.Lookup(1061071589), string.Empty, StringResolver.Lookup(1061071558), CDC4Devices.Panel)
        {
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061071666), StringResolver.Lookup(1061047476), ParameterKind.Text);
        }

        /// <summary>
        /// Binds every parameter under the prefix plus its name, using the value at position 0, or
        /// DBNull when that value is null. It logs the affected count and only then runs the base
        /// save.
        /// </summary>
        protected override int SaveRecord(int index = 0)
        {
            Log(StringResolver.Lookup(1061071651) + index.ToString());
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061071618);
                foreach (ModuleParameter parameter in parameters.Values)
                {
                    IDbDataParameter dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = StringResolver.Lookup(1061089436) + parameter.Name;
                    dbParameter.Value = parameter.GetValue(0) ?? DBNull.Value;
                    command.Parameters.Add(dbParameter);
                }
                Log(string.Format(StringResolver.Lookup(1061071795), command.ExecuteNonQuery().ToString()));
            }
            return base.SaveRecord(index);
        }

        protected override void ApplyExtraChanges(List<int> indexes, Func<IMessage, IMessage> send)
        {
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        protected override List<int> FilterIndexes(List<int> indexes)
        {
            return new List<int>();
        }
    }

    private sealed partial class TimerModule : ModuleBase
    {
        /// <summary>
        /// Maps an int key to a map of ZoneState values. It starts empty.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, ZoneState>> _zoneStates = new Dictionary<int, Dictionary<int, ZoneState>>();

        /// <summary>
        /// Timers 1 to 100 in steps of 3, with zero excluded. Fifteen boolean parameters carry a
        /// tag of 0 and are each set to 0 right after registration.
        /// </summary>
        public TimerModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061040994), StringResolver.Lookup(1061040971), StringResolver.Lookup(1061041044), StringResolver.Lookup(1061041150), CDC4Devices.Timer, 100)
        {
            firstIndex = 1;
            lastIndex = 100;
            allowsZero = false;
            stepName = StringResolver.Lookup(1061041117);
            stepSize = 3;
            AddParameter(StringResolver.Lookup(1061039333), string.Empty, ParameterKind.Integer, ParameterFlags.Record, null);
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061041187), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061041175), StringResolver.Lookup(1061047476), ParameterKind.Text, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061041158), StringResolver.Lookup(1061041271), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061041272), StringResolver.Lookup(1061041233), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041335), StringResolver.Lookup(1061041319), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041302), StringResolver.Lookup(1061041286), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041397), StringResolver.Lookup(1061041381), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041364), StringResolver.Lookup(1061041348), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041459), StringResolver.Lookup(1061041443), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041426), StringResolver.Lookup(1061041410), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041521), StringResolver.Lookup(1061041505), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041488), StringResolver.Lookup(1061041472), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041599), StringResolver.Lookup(1061041581), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041562), StringResolver.Lookup(1061041544), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041639), StringResolver.Lookup(1061041626), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041723), StringResolver.Lookup(1061041708), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041692), StringResolver.Lookup(1061041777), ParameterKind.Boolean, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061041748), StringResolver.Lookup(1061041741), ParameterKind.Boolean, ParameterFlags.None, 0);
            // These calls match, one for one, the fifteen flags registered above with a tag of 0.
            SetValue(StringResolver.Lookup(1061041272), 0);
            SetValue(StringResolver.Lookup(1061041335), 0);
            SetValue(StringResolver.Lookup(1061041302), 0);
            SetValue(StringResolver.Lookup(1061041397), 0);
            SetValue(StringResolver.Lookup(1061041364), 0);
            SetValue(StringResolver.Lookup(1061041459), 0);
            SetValue(StringResolver.Lookup(1061041426), 0);
            SetValue(StringResolver.Lookup(1061041521), 0);
            SetValue(StringResolver.Lookup(1061041488), 0);
            SetValue(StringResolver.Lookup(1061041599), 0);
            SetValue(StringResolver.Lookup(1061041562), 0);
            SetValue(StringResolver.Lookup(1061041639), 0);
            SetValue(StringResolver.Lookup(1061041723), 0);
            SetValue(StringResolver.Lookup(1061041692), 0);
            SetValue(StringResolver.Lookup(1061041748), 0);
        }
    }

    /// <summary>
    /// Loop entries 1 to 6 of one door. The door number is stored in its parameter at construction
    /// and added to every query, read request, write message and clear message. Many integer
    /// parameters carry tags of 0 or 1.
    /// </summary>
    private sealed class LoopModule : ModuleBase
    {
        private int _doorNumber;

        public LoopModule(PanelPollingSession owner, int doorNumber)
            : base(owner, StringResolver.Lookup(1061083288), StringResolver.Lookup(1061083389), StringResolver.Lookup(1061083346), StringResolver.Lookup(1061083336), CDC4Devices.Loop, 6)
        {
            _doorNumber = doorNumber;
            firstIndex = 1;
            lastIndex = 6;
            stepSize = 2;
            AddParameter(keyField, string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061083411), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061083398), StringResolver.Lookup(1061051610), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083509), StringResolver.Lookup(1061047476), ParameterKind.Text, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083491), StringResolver.Lookup(1061083474), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083457), StringResolver.Lookup(1061083580), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083539), StringResolver.Lookup(1061083535), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083620), StringResolver.Lookup(1061083605), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083589), StringResolver.Lookup(1061083697), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083683), StringResolver.Lookup(1061083670), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083672), StringResolver.Lookup(1061083656), ParameterKind.Boolean, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083751), StringResolver.Lookup(1061083756), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083728), StringResolver.Lookup(1061083717), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083721), StringResolver.Lookup(1061083838), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083810), StringResolver.Lookup(1061083799), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083803), StringResolver.Lookup(1061083776), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083892), StringResolver.Lookup(1061083897), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083885), StringResolver.Lookup(1061083858), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083846), StringResolver.Lookup(1061083851), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083967), StringResolver.Lookup(1061083940), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083944), StringResolver.Lookup(1061083932), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083919), StringResolver.Lookup(1061084019), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084006), StringResolver.Lookup(1061084010), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061083997), StringResolver.Lookup(1061083969), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084084), StringResolver.Lookup(1061084088), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084075), StringResolver.Lookup(1061084063), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084034), StringResolver.Lookup(1061084150), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084153), StringResolver.Lookup(1061084116), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084098), StringResolver.Lookup(1061084208), ParameterKind.Integer, ParameterFlags.None, null);
            AddParameter(StringResolver.Lookup(1061084206), StringResolver.Lookup(1061084191), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084278), StringResolver.Lookup(1061084281), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084242), StringResolver.Lookup(1061084229), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084346), StringResolver.Lookup(1061084333), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084292), StringResolver.Lookup(1061084407), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084394), StringResolver.Lookup(1061084381), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084470), StringResolver.Lookup(1061084473), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084446), StringResolver.Lookup(1061084417), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084536), StringResolver.Lookup(1061084523), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084494), StringResolver.Lookup(1061084593), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084586), StringResolver.Lookup(1061084573), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084658), StringResolver.Lookup(1061084645), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084636), StringResolver.Lookup(1061084623), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084706), StringResolver.Lookup(1061084693), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084686), StringResolver.Lookup(1061084785), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084758), StringResolver.Lookup(1061084761), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084848), StringResolver.Lookup(1061084835), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084806), StringResolver.Lookup(1061084809), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084898), StringResolver.Lookup(1061084885), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084874), StringResolver.Lookup(1061084989), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061084948), StringResolver.Lookup(1061084935), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085050), StringResolver.Lookup(1061085037), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061084998), StringResolver.Lookup(1061085001), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085102), StringResolver.Lookup(1061085073), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085064), StringResolver.Lookup(1061085179), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085150), StringResolver.Lookup(1061085121), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085242), StringResolver.Lookup(1061085229), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085186), StringResolver.Lookup(1061085301), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085292), StringResolver.Lookup(1061085279), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085362), StringResolver.Lookup(1061085349), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085342), StringResolver.Lookup(1061085313), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085414), StringResolver.Lookup(1061085417), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085376), StringResolver.Lookup(1061085491), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085462), StringResolver.Lookup(1061085465), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085554), StringResolver.Lookup(1061085541), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085530), StringResolver.Lookup(1061085517), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085604), StringResolver.Lookup(1061085591), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085578), StringResolver.Lookup(1061085692), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085652), StringResolver.Lookup(1061085638), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085754), StringResolver.Lookup(1061085740), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085698), StringResolver.Lookup(1061085812), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085782), StringResolver.Lookup(1061085784), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085872), StringResolver.Lookup(1061085858), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085830), StringResolver.Lookup(1061085832), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061085934), StringResolver.Lookup(1061085904), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086002), StringResolver.Lookup(1061085988), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061085980), StringResolver.Lookup(1061085966), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086050), StringResolver.Lookup(1061086036), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086026), StringResolver.Lookup(1061086140), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086110), StringResolver.Lookup(1061086080), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086200), StringResolver.Lookup(1061086186), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086158), StringResolver.Lookup(1061086256), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086230), StringResolver.Lookup(1061086232), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086330), StringResolver.Lookup(1061086316), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086276), StringResolver.Lookup(1061086390), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086378), StringResolver.Lookup(1061086364), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086450), StringResolver.Lookup(1061086436), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086406), StringResolver.Lookup(1061086408), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086496), StringResolver.Lookup(1061086482), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086582), StringResolver.Lookup(1061086584), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086558), StringResolver.Lookup(1061086528), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086626), StringResolver.Lookup(1061086612), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086604), StringResolver.Lookup(1061086718), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086674), StringResolver.Lookup(1061086660), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086778), StringResolver.Lookup(1061086764), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086734), StringResolver.Lookup(1061086832), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086824), StringResolver.Lookup(1061086810), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086910), StringResolver.Lookup(1061086880), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061086854), StringResolver.Lookup(1061086856), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061086954), StringResolver.Lookup(1061086940), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087028), StringResolver.Lookup(1061087014), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087002), StringResolver.Lookup(1061086988), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087074), StringResolver.Lookup(1061087060), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087158), StringResolver.Lookup(1061087160), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087120), StringResolver.Lookup(1061087106), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087206), StringResolver.Lookup(1061087208), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087182), StringResolver.Lookup(1061087280), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087250), StringResolver.Lookup(1061087236), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087356), StringResolver.Lookup(1061087342), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087298), StringResolver.Lookup(1061087412), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087402), StringResolver.Lookup(1061087388), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087486), StringResolver.Lookup(1061087456), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087448), StringResolver.Lookup(1061087434), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087534), StringResolver.Lookup(1061087504), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087606), StringResolver.Lookup(1061087608), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087578), StringResolver.Lookup(1061087564), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087652), StringResolver.Lookup(1061087638), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087626), StringResolver.Lookup(1061087740), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087698), StringResolver.Lookup(1061087684), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087782), StringResolver.Lookup(1061087784), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087744), StringResolver.Lookup(1061087858), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087830), StringResolver.Lookup(1061087832), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061087934), StringResolver.Lookup(1061087904), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087874), StringResolver.Lookup(1061087988), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061087980), StringResolver.Lookup(1061087966), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088050), StringResolver.Lookup(1061088036), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088026), StringResolver.Lookup(1061088012), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088110), StringResolver.Lookup(1061088080), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088072), StringResolver.Lookup(1061088186), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088158), StringResolver.Lookup(1061088128), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088230), StringResolver.Lookup(1061088232), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088202), StringResolver.Lookup(1061088316), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088276), StringResolver.Lookup(1061088262), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088378), StringResolver.Lookup(1061088364), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088322), StringResolver.Lookup(1061088436), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088406), StringResolver.Lookup(1061088408), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088496), StringResolver.Lookup(1061088482), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088454), StringResolver.Lookup(1061088456), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088558), StringResolver.Lookup(1061088528), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088626), StringResolver.Lookup(1061088612), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088604), StringResolver.Lookup(1061088590), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088674), StringResolver.Lookup(1061088660), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088650), StringResolver.Lookup(1061088764), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088734), StringResolver.Lookup(1061088704), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088824), StringResolver.Lookup(1061088810), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088782), StringResolver.Lookup(1061088880), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061088854), StringResolver.Lookup(1061088856), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088954), StringResolver.Lookup(1061088940), ParameterKind.Integer, ParameterFlags.None, 1);
            AddParameter(StringResolver.Lookup(1061088900), StringResolver.Lookup(1061089014), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061089002), StringResolver.Lookup(1061088988), ParameterKind.Integer, ParameterFlags.None, 0);
            AddParameter(StringResolver.Lookup(1061089074), StringResolver.Lookup(1061089060), ParameterKind.Integer, ParameterFlags.None, 1);
            // The door number goes into its parameter before any load, so later queries and saves
            // carry it.
            SetValue(StringResolver.Lookup(1061083398), _doorNumber);
        }

        /// <summary>
        /// Two query shapes: one filtered by door number, the other also by device type. Both bind
        /// the key field's value at position 0.
        /// </summary>
        protected override void PrepareSelectCommand(IDbCommand command, bool byOwnerOnly)
        {
            string keyName = GetKeyName();
            if (byOwnerOnly)
            {
                Log(StringResolver.Lookup(1061089030));
                command.CommandText = string.Format(StringResolver.Lookup(1061089144), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _doorNumber;
            }
            else
            {
                Log(string.Format(StringResolver.Lookup(1061089170), deviceType));
                command.CommandText = string.Format(StringResolver.Lookup(1061089265), tableName, keyName);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089187), DbType.Int32).Value = _doorNumber;
            }
            command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
        }

        /// <summary>
        /// Reads the first column of each row that matches the key value, device type and door
        /// number as an existing index.
        /// </summary>
        protected override List<int> GetExistingIndexes()
        {
            string keyName = GetKeyName();
            var result = new List<int>();
            using (IDbCommand command = owner.GetDbConnection().CreateCommand())
            {
                command.CommandText = StringResolver.Lookup(1061089412) + keyName + StringResolver.Lookup(1061089586);
                command.AddParameter(StringResolver.Lookup(1061089436) + keyName, DbType.Int32).Value = GetValue(keyName, 0);
                command.AddParameter(StringResolver.Lookup(1061089448), DbType.Int32).Value = (int)deviceType;
                command.AddParameter(StringResolver.Lookup(1061089559), DbType.Int32).Value = _doorNumber;
                IDataReader reader = command.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                Log(string.Format(StringResolver.Lookup(1061089562), tableName, table.Rows.Count));
                foreach (DataRow row in table.Rows)
                {
                    result.Add((int)row[0]);
                }
            }
            return result;
        }

        protected override IMessage CreateReadRequest(int start, int count)
        {
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061051610), 0, _doorNumber);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        /// <summary>
        /// Writes the door number and loop index into the properties used by the matching
        /// registered parameters.
        /// </summary>
        protected override bool FillMessage(int index, IMessage message)
        {
            message.SetProperty(StringResolver.Lookup(1061051610), 0, _doorNumber);
            message.SetProperty(StringResolver.Lookup(1061083411), 0, index);
            return true;
        }

        /// <summary>
        /// Record number = door number × 10 + loop number; door 3, loop 4 gives 34. With loops 1 to
        /// 6, neighbouring doors never share a number.
        /// </summary>
        protected override void SetRecordNumber(int number)
        {
            base.SetRecordNumber(_doorNumber * 10 + number);
        }

        /// <summary>
        /// Sends the clear message only when a step name is set, tagged with this door number.
        /// </summary>
        protected override void SendClearMessage(Func<IMessage, IMessage> send)
        {
            if (!string.IsNullOrEmpty(stepName))
            {
                Log(StringResolver.Lookup(1061089639), stepName);
                IMessage message = owner._messageFactory.CreateMessage(stepName);
                message.SetProperty(StringResolver.Lookup(1061051610), 0, _doorNumber);
                send(message);
            }
        }
    }

    /// <summary>
    /// Six values fixed at construction and never changed.
    /// </summary>
    private sealed class ZoneState
    {
        public readonly int zoneId;
        public readonly int zoneType;
        public readonly bool isOpen;
        public readonly bool isBypassed;
        public readonly bool isFaulted;
        public readonly bool isTampered;

        public ZoneState(int zoneId, int zoneType, bool isOpen, bool isBypassed, bool isFaulted, bool isTampered)
        {
            this.zoneId = zoneId;
            this.zoneType = zoneType;
            this.isOpen = isOpen;
            this.isBypassed = isBypassed;
            this.isFaulted = isFaulted;
            this.isTampered = isTampered;
        }
    }

    /// <summary>
    /// Activation entries 1 to 10, read with type 2. The active flag requested by the caller
    /// replaces the stored one before saving and after loading. Any stored value that differs from
    /// it first triggers one delete of linked records.
    /// </summary>
    private sealed class ActivationModule : ModuleBase
    {
        private bool _isActive;
        private int _relayId;

        public ActivationModule(PanelPollingSession owner)
            : base(owner, StringResolver.Lookup(1061063692), StringResolver.Lookup(1061066774), string.Empty, StringResolver.Lookup(1061066755), CDC4Devices.Activation, 10)
        {
            firstIndex = 1;
            lastIndex = 10;
            allowsZero = false;
            AddParameter(StringResolver.Lookup(1061038740), string.Empty, ParameterKind.Integer, ParameterFlags.Parent, null);
            AddParameter(StringResolver.Lookup(1061030441), StringResolver.Lookup(1061063868), ParameterKind.Integer, ParameterFlags.Index, null);
            AddParameter(StringResolver.Lookup(1061066864), StringResolver.Lookup(1061066849), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061066834), StringResolver.Lookup(1061066823), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061066828), StringResolver.Lookup(1061066939), ParameterKind.Boolean);
            AddParameter(StringResolver.Lookup(1061066922), StringResolver.Lookup(1061066885), ParameterKind.Integer);
            AddParameter(StringResolver.Lookup(1061066992), StringResolver.Lookup(1061066991), ParameterKind.Byte);
            AddParameter(StringResolver.Lookup(1061066966), StringResolver.Lookup(1061066968), ParameterKind.Integer);
        }

        /// <summary>
        /// Both the log and the message use the fixed type value 2.
        /// </summary>
        protected override IMessage CreateReadRequest(int start, int count)
        {
            Log(string.Format(StringResolver.Lookup(1061066161), requestName, start, 2));
            IMessage message = owner._messageFactory.CreateMessage(requestName);
            message.SetProperty(StringResolver.Lookup(1061066231), 0, 2);
            message.SetProperty(StringResolver.Lookup(1061051755), 0, start);
            message.SetProperty(StringResolver.Lookup(1061051882), 0, count);
            return message;
        }

        protected override bool FillMessage(int index, IMessage message)
        {
            return true;
        }

        /// <summary>
        /// On any exception, the error and the first slot are logged and the exception is rethrown.
        /// The requested flag is written and the base save runs only on success.
        /// </summary>
        protected override void PrepareSave(int operationId)
        {
            try
            {
                ModuleParameter active = parameters[StringResolver.Lookup(1061066864)];
                int size = active.GetSize();
                bool changed = false;
                for (int i = 0; i < size; i++)
                {
                    // Empty slots are skipped; other values must be boxed bools. Any value that differs
                    // from the requested state triggers one delete of the linked records.
                    if (active.GetValue(i) != null && (bool)active.GetValue(i) != IsActive())
                    {
                        changed = true;
                    }
                }
                if (changed)
                {
                    DeleteLinkedRecords(GetRelayId(), ZENBEZADevices.Controller, operationId, owner.GetDbConnection().CreateCommand());
                }
            }
            catch (Exception ex)
            {
                Log(ex.Message);
                Log(parameters[StringResolver.Lookup(1061066864)].GetValue(0).ToString());
                throw;
            }
            SetValue(StringResolver.Lookup(1061066864), IsActive());
            base.PrepareSave(operationId);
        }

        /// <summary>
        /// Loading always ends with the requested flag in place of whatever was stored.
        /// </summary>
        protected override void LoadFromDatabase(int operationId, bool loadAll)
        {
            base.LoadFromDatabase(operationId, loadAll);
            SetValue(StringResolver.Lookup(1061066864), IsActive());
        }

        /// <summary>
        /// Same lookup and delete as in ControllerSettings, with the relay id as the first value of
        /// the condition.
        /// </summary>
        private static void DeleteLinkedRecords(int relayId, ZENBEZADevices device, int operationId, IDbCommand command)
        {
            int deviceType = (int)device;
            int number = (int)DBMgr.GetSingleValueFromTable(command, StringResolver.Lookup(1061063633), StringResolver.Lookup(1061038740), operationId, StringResolver.Lookup(1061030441));
            string condition = string.Format(StringResolver.Lookup(1061063622), relayId, deviceType, number);
            string sql = SqlCommandBuilder.BuildDeleteSQLCommand(StringResolver.Lookup(1061063708), condition);
            DBMgr.ModifyData(command, sql);
        }

        public bool IsActive()
        {
            return _isActive;
        }

        public void SetActive(bool value)
        {
            _isActive = value;
        }

        /// <summary>
        /// Panel id set before dispatch. It is used only to build the delete condition.
        /// </summary>
        public int GetRelayId()
        {
            return _relayId;
        }

        internal void SetRelayId(int value)
        {
            _relayId = value;
        }
    }

    /// <summary>
    /// One time slot: start and end as total minutes, produced by ReadMinutes or read from the
    /// table, plus eight day flags.
    /// </summary>
    private sealed class AccessRecord
    {
        public int startMinutes;
        public int endMinutes;
        public bool isMonday;
        public bool isTuesday;
        public bool isWednesday;
        public bool isThursday;
        public bool isFriday;
        public bool isSaturday;
        public bool isSunday;
        public bool isHoliday;
    }
}
