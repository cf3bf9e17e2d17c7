// The controller's operations (PerformOperation, as the device's IUdCommandAndControl passes the view's
// on), written from the controls' constructors and the windows ControlHost2 opens for them: an operation
// with no service action starts the control of its device type and command on the panel connection
// (IErrorHolder.LastException begins it through IActiveSystemControl.BeginControl); a service action goes
// to the running control of that device type and command (its window sends them under the device type and
// command the control reports, ControlBase.Device and its command), and Close stops it. Which control each device type runs is read
// from the controls: the areas run the area commands (AreaCommand), the zones, keypads and DGPs the device
// commands (DeviceCommand), the doors, the CDC doors, floors and lifts, the outputs, the PC connection, the
// users, the communication systems' test call, the cameras' pictures and range test, and the firmware
// upgrade their own; the panel's control definition would name each device's commands, and it is in no part.
// The CDC view's requests run the CDC device controller (CdcDeviceController) at once, the engineer reset and
// the power-downs the session's engineer-reset control.
using System;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Events;
using ZENBEZA.Utilities;

namespace ZENBEZA.CommandControl
{
    public partial class CommandControlController
    {
        private readonly List<RunningControl> runningControls = new List<RunningControl>();

        /// <summary>
        /// Runs an operation of the view: actionType 0 starts the control of the device type and
        /// command on the given indexes, any other value is a service action (ServiceActions) for
        /// the running one. A control that can't start is reported to the device log and thrown.
        /// </summary>
        public void PerformOperation(int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
        {
            int[] indexes = deviceList ?? new int[0];
            var action = (ServiceActions)actionType;
            if (action == ServiceActions.None)
            {
                StartControl(deviceType, commandId, indexes, args ?? new object[0]);
                return;
            }

            RunningControl running = FindControl(deviceType, commandId);
            if (running == null)
            {
                return;
            }

            if (action == ServiceActions.Close)
            {
                StopControl(running);
                return;
            }

            running.Serve(action, args ?? new object[0]);
        }

        /// <summary>
        /// Stops every running control (the session ends).
        /// </summary>
        internal void StopControls()
        {
            RunningControl[] all;
            lock (runningControls)
            {
                all = runningControls.ToArray();
            }

            foreach (RunningControl running in all)
            {
                StopControl(running);
            }
        }

        private RunningControl FindControl(int deviceType, int commandId)
        {
            lock (runningControls)
            {
                return runningControls.LastOrDefault(r => r.Matches(deviceType, commandId));
            }
        }

        private void StopControl(RunningControl running)
        {
            lock (runningControls)
            {
                runningControls.Remove(running);
            }

            running.Stop();
        }

        private void StartControl(int deviceType, int commandId, int[] indexes, object[] args)
        {
            if (RunPanelCommand((ZENBEZADevices)deviceType, commandId, indexes, args))
            {
                return;
            }

            RunningControl running = CreateControl((ZENBEZADevices)deviceType, commandId, indexes, args);
            if (running == null)
            {
                DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Warning, LogCategoryId, string.Format("{0} {1}", (ZENBEZADevices)deviceType, commandId)));
                return;
            }

            RunningControl previous = FindControl(deviceType, commandId);
            if (previous != null)
            {
                StopControl(previous);
            }

            running.Start(deviceType, commandId);
            lock (runningControls)
            {
                runningControls.Add(running);
            }

            try
            {
                Exception error = running.Begin();
                if (error != null)
                {
                    throw error;
                }
            }
            catch (Exception)
            {
                StopControl(running);
                throw;
            }
        }

        private static RunningControl Entry<T0, T1, T2, T3>(GenericControlBase<T0, T1, T2, T3> control)
            where T0 : IControlGeneric where T1 : struct where T2 : struct where T3 : struct
        {
            return new RunningControl(control, () => (int)control.Device, () => (int)(object)control.GetParameter(), control.HandleServiceAction);
        }

        private static RunningControl Entry<T0, T1>(ControlBase<T0, T1> control)
            where T0 : IControlGeneric where T1 : struct
        {
            return new RunningControl(control, () => (int)control.Device, () => (int)(object)control.GetParameter(), null);
        }

        /// <summary>
        /// The control of the device type and command, or null when the device type runs none.
        /// </summary>
        private RunningControl CreateControl(ZENBEZADevices device, int commandId, int[] indexes, object[] args)
        {
            var log = DeviceLogCallback;
            var view = DeviceControlViewActionCallback;
            var progress = DeviceControlProgressChangedCallback;
            switch (device)
            {
                case ZENBEZADevices.AreasDev:
                case ZENBEZADevices.SecurityPanel:
                    switch ((AreaCommand)commandId)
                    {
                        case AreaCommand.Set:
                            return Entry(new AreaSetController(failureLog, panelConnection, deviceIdentifier, indexes, log, view, progress, AreaCommand.Set));
                        case AreaCommand.Partset1:
                            return Entry(new PartSetAreaControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        case AreaCommand.Partset2:
                            return Entry(new SecondPartSetAreaControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        case AreaCommand.Walktest:
                            return Entry(new WalkTestControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view, WalkOptions.None));
                        case AreaCommand.WalktestWithReporting:
                            return Entry(new WalkTestControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view, WalkOptions.InverseTestPassed));
                        case AreaCommand.ConfirmAlarms:
                            return Entry(new AlarmConfirmControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        case AreaCommand.Reset:
                            return Entry(new AreaResetController(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        default:
                            return null;
                    }

                case ZENBEZADevices.ZonesDev:
                    return Entry(new DeviceControl(failureLog, panelConnection, deviceIdentifier, (DeviceCommand)commandId, (short)ClassID.Zone, indexes, progress, log, args));
                case ZENBEZADevices.RasDev:
                    return Entry(new DeviceControl(failureLog, panelConnection, deviceIdentifier, (DeviceCommand)commandId, (short)ClassID.RAS, indexes, progress, log, args));
                case ZENBEZADevices.DgpDev:
                    return Entry(new DeviceControl(failureLog, panelConnection, deviceIdentifier, (DeviceCommand)commandId, (short)ClassID.DGP, indexes, progress, log, args));
                case ZENBEZADevices.DoorDev:
                    return Entry(new DoorControlOperation(failureLog, panelConnection, deviceIdentifier, (DoorCommand)commandId, indexes, progress, log, args));
                case ZENBEZADevices.CDCDoor:
                    return Entry(new CdcDoorControl(failureLog, panelConnection, deviceIdentifier, (CDCDoorCommand)commandId, indexes, progress, log, args));
                case ZENBEZADevices.CDCFloor:
                    return Entry(new CdcFloorControl(failureLog, panelConnection, deviceIdentifier, (CDCFloorCommand)commandId, indexes, progress, log, args));
                case ZENBEZADevices.CDCLift:
                    return Entry(new CdcLiftOperation(failureLog, panelConnection, deviceIdentifier, (CDCLiftCommand)commandId, indexes, progress, log, args));
                case ZENBEZADevices.OutputDev:
                case ZENBEZADevices.TriggerDev:
                    return Entry(new OutputTriggerControl(failureLog, panelConnection, deviceIdentifier, (TriggerKind)commandId, indexes, progress, log));
                case ZENBEZADevices.PCConnDev:
                    return Entry(new RemotePcConnectionControl(failureLog, panelConnection, deviceIdentifier, (RemotePcConnectionCommand)commandId, indexes, progress, log));
                case ZENBEZADevices.UserDev:
                case ZENBEZADevices.User:
                    switch ((DeviceKind)commandId)
                    {
                        case DeviceKind.TestCallUser:
                            // The user's number (a unique client number) and the columns the view shows.
                            return Entry(new PhoneAuthControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view, indexes.FirstOrDefault(), args.Length > 0 && args[0] is ColumnState ? (ColumnState)args[0] : ColumnState.None));
                        case DeviceKind.Region:
                            return Entry(new RegionControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        default:
                            return Entry(new UserAccessControl(failureLog, panelConnection, deviceIdentifier, (DeviceKind)commandId, indexes, progress, log));
                    }

                case ZENBEZADevices.CSDev:
                case ZENBEZADevices.TestCall:
                    return Entry(new TestCallControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                case ZENBEZADevices.CameraDev:
                case ZENBEZADevices.PIRWithCamera:
                    switch ((ControlKind)commandId)
                    {
                        case ControlKind.PirCam:
                            return Entry(new PirCamPictureControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view));
                        case ControlKind.RangeTest:
                            return Entry(new RangeTestControl(failureLog, panelConnection, deviceIdentifier, indexes, log, view, new CameraRecords(this)));
                        default:
                            return null;
                    }

                case ZENBEZADevices.Firmware:
                    return Entry(new FirmwareUpgradeController(failureLog, panelConnection, deviceIdentifier, (UpgradeModel)commandId, indexes, log, view, progress));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs the view's requests that start no control of their own, and says whether it was one:
        /// the CDC view's (CDCCommandControlView), which run the CDC device controller on the session's
        /// CDC control at once, as BraleNix 003's controller runs its CDC handler: a command of its
        /// device list (AZ, 3; the view's device kind as the controller's), its version request
        /// (RequestService) and the states of the devices it lists (the none device's 7, for one of its
        /// kinds, AZ to CDCRAS); and the engineer reset (the none device's 5, with the view's code) and the
        /// power-downs (General's 3 and 4), as EvteTix 011's controller runs them.
        /// </summary>
        private bool RunPanelCommand(ZENBEZADevices device, int commandId, int[] indexes, object[] args)
        {
            var log = DeviceLogCallback;
            var view = DeviceControlViewActionCallback;
            switch (device)
            {
                case ZENBEZADevices.AZ:
                    ZENBEZA.CommandControl.CDC.CDCDeviceData command = ToCdcDeviceData(indexes, args);
                    command.SetDevice(ToCdcCommandKind(command.GetDevice()));
                    new CdcDeviceController(panelConnection, deviceIdentifier, indexes, StatusCategory.DeviceAction, log, view, command);
                    return true;
                case ZENBEZADevices.Exit:
                    new CdcDeviceController(panelConnection, deviceIdentifier, indexes, StatusCategory.Version, log, view, ToCdcDeviceData(indexes, args));
                    return true;
                case (ZENBEZADevices)(-1) when commandId == 7 && (int)args[0] >= (int)ZENBEZADevices.AZ && (int)args[0] <= (int)ZENBEZADevices.CDCRAS:
                    new CdcDeviceController(panelConnection, deviceIdentifier, indexes, StatusCategory.States, log, view, ToCdcDeviceData(indexes, args));
                    return true;
                case (ZENBEZADevices)(-1) when commandId == 5:
                case ZENBEZADevices.General when commandId == 3 || commandId == 4:
                    PerformEngineerReset(device, commandId, indexes, args);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The CDC device controller's kind of a command the CDC view sends from a device menu, as the
        /// two pair them by the command's data (CDCCommandControlView.GetParametersFromMenu and the
        /// controller's commands): the doors and the CCU3 send the block flag and the timed byte of the
        /// door and lift commands (plain or Extended), the readers and the exits the device number alone,
        /// as the RAS and sub-DGP commands take it, the vouchers a byte and the number, as the floor
        /// commands take them. Any other kind is passed as it is.
        /// </summary>
        private static ZENBEZADevices ToCdcCommandKind(ZENBEZADevices device)
        {
            switch (device)
            {
                case ZENBEZADevices.Doors:
                    return ZENBEZADevices.CDCDoor;
                case ZENBEZADevices.CCU3:
                    return ZENBEZADevices.CDCLift;
                case ZENBEZADevices.Readers:
                    return ZENBEZADevices.CDCRAS;
                case ZENBEZADevices.Exit:
                    return ZENBEZADevices.CDCDGP;
                case ZENBEZADevices.Vouchers:
                    return ZENBEZADevices.CDCFloor;
                default:
                    return device;
            }
        }

        /// <summary>
        /// The engineer reset on the session's engineer-reset control (joined from EvteTix 011's
        /// PerformEngineerReset): with the view's code, or, powering down without waiting (General's 4),
        /// with the code the control gives; otherwise its result is read and logged. A session that
        /// refuses the control (ZENBEZA's does) has the refusal logged to the device log as an error
        /// and passed on to the caller.
        /// </summary>
        private void PerformEngineerReset(ZENBEZADevices device, int operation, int[] indexes, object[] args)
        {
            try
            {
                using (IControlEngineerReset reset = panelConnection.BeginControl<IControlEngineerReset>(indexes))
                {
                    reset.DoReset(args.Length > 0 ? Convert.ToInt32(args[0]) : reset.GetResetCode());
                    if (operation != 4)
                    {
                        bool done = reset.GetResetResult();
                        DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, done ? UdLogSeverity.Info : UdLogSeverity.Warning, LogCategoryId, string.Format("{0} {1} {2}", device, operation, done)));
                    }
                }
            }
            catch (Exception error)
            {
                DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Error, LogCategoryId, error.Message));
                throw;
            }
        }

        /// <summary>
        /// The CDC view's request data (its device, then its command, block flag, numbers, byte parameter
        /// and ';'-separated indexes where it sends them) as the CDC device controller reads it; the
        /// selected rows are its channels. Joined from BraleNix 003's ToDeviceData.
        /// </summary>
        private static ZENBEZA.CommandControl.CDC.CDCDeviceData ToCdcDeviceData(int[] indexes, object[] args)
        {
            var data = new ZENBEZA.CommandControl.CDC.CDCDeviceData();
            data.SetChannels(indexes);
            data.SetDevice((ZENBEZADevices)(int)args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                if (i == 1 && args[i] is int command)
                {
                    data.SetIndex(command);
                }
                else if (args[i] is bool block)
                {
                    data.SetEnabled(block);
                }
                else if (args[i] is int number)
                {
                    data.SetNumber(number);
                }
                else if (args[i] is byte parameter)
                {
                    data.SetStatus(parameter);
                }
                else if (args[i] is string label)
                {
                    data.SetLabel(label);
                }
            }

            return data;
        }

        /// <summary>
        /// The cameras' records, from the status devices when the range test first asks.
        /// </summary>
        private sealed class CameraRecords : IDeviceInfoProvider
        {
            private readonly CommandControlController owner;

            internal CameraRecords(CommandControlController owner)
            {
                this.owner = owner;
            }

            public IDeviceInfo GetDeviceInfo(int index)
            {
                return new DeviceViewModel(ZENBEZADevices.CameraDev, owner.GetStatusDevice(ZENBEZADevices.CameraDev)).GetDeviceInfo(index);
            }
        }

        /// <summary>
        /// A started control: the device type and command it was started for, the device type and
        /// command it reports under (its windows send back under those), and its service actions
        /// (none for the controls that only run their command on each index).
        /// </summary>
        private sealed class RunningControl
        {
            private readonly IErrorHolder control;
            private readonly Func<int> reportedDevice;
            private readonly Func<int> reportedCommand;
            private readonly Action<ServiceActions, object[]> serve;
            private int deviceType;
            private int commandId;

            internal RunningControl(IErrorHolder control, Func<int> reportedDevice, Func<int> reportedCommand, Action<ServiceActions, object[]> serve)
            {
                this.control = control;
                this.reportedDevice = reportedDevice;
                this.reportedCommand = reportedCommand;
                this.serve = serve;
            }

            internal void Start(int type, int command)
            {
                deviceType = type;
                commandId = command;
            }

            internal Exception Begin() => control.LastException();

            internal bool Matches(int type, int command)
            {
                return (command == commandId && type == deviceType) || (command == reportedCommand() && type == reportedDevice());
            }

            internal void Serve(ServiceActions action, object[] args)
            {
                serve?.Invoke(action, args);
            }

            internal void Stop()
            {
                control.ClearError();
            }
        }
    }
}
