// Which control an operation starts (CommandControlController.PerformOperation). The panel's control
// definition, which would name each device type's commands, is in no part; 001 arms and disarms with
// AreaCommand's numbers (PerformOperation(1, 9/10, areas)), so each operation is the number of the command
// of its control's kind, on the device type the control reports itself under (its ATSDevice). Written
// from the controls' constructors and the view's and 001's calls.
using System;
using System.Collections.Generic;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;

namespace IXRIREL.CommandControl
{
    internal static class ControlOperations
    {
        /// <summary>
        /// A created control: its start (IFailureCarrier.GetException), and the device type and
        /// command it reports with its action handler when it takes actions from the view.
        /// </summary>
        internal struct Created
        {
            internal IFailureCarrier Control;
            internal KeyValuePair<int, int> Key;
            internal Action<ServiceActions, object[]> Actions;
        }

        /// <summary>
        /// The control of the operation: areas (set kinds, unset, walk test), test call, startup
        /// device and output trigger outputs, camera range test and pictures, users' SMS control,
        /// the inverted walk test, and the device operations (isolate, battery test) of zones and DGPs.
        /// An operation of no control's kind gives none (the view's own panel commands: time, voice
        /// annunciator, visible devices…; its reset profile the controller runs itself).
        /// </summary>
        internal static Created Create(IUdFailureLog log, int deviceIdentifier, CommandControlController controller, ATSDevices device, int operation, int[] indexes, IActiveSystemControl control)
        {
            var logHandler = controller.DeviceLogCallback;
            var viewHandler = controller.DeviceControlViewActionCallback;
            var progressHandler = controller.DeviceControlProgressChangedCallback;

            switch (device)
            {
                case ATSDevices.AreasDev:
                case ATSDevices.ControlPanel:
                    switch ((AreaCommand)operation)
                    {
                        case AreaCommand.None:
                        case AreaCommand.ConfirmAlarms:
                            return default(Created);
                        case AreaCommand.Unset:
                        case AreaCommand.SchedulerDisarm:
                            var unset = new AreaControl(log, control, deviceIdentifier, indexes, logHandler, viewHandler, progressHandler);
                            return Typed(unset, unset.ATSDevice, AreaCommand.Unset, unset.HandleServiceAction);
                        case AreaCommand.Walktest:
                        case AreaCommand.WalktestWithReporting:
                            var walk = new WalkTestController(log, control, deviceIdentifier, indexes, logHandler, viewHandler, (AreaCommand)operation == AreaCommand.WalktestWithReporting ? WalkTestOptions.WithoutFrontAlarms : WalkTestOptions.None);
                            return Typed(walk, walk.ATSDevice, AreaCommand.Walktest, walk.HandleServiceAction);
                        default:
                            var set = new FullSetAreaControl(log, control, deviceIdentifier, indexes, logHandler, viewHandler, progressHandler, (AreaCommand)operation);
                            return Typed(set, set.ATSDevice, (AreaCommand)operation, set.HandleServiceAction);
                    }

                case ATSDevices.CSDev when operation == (int)TestKind.Call:
                    var call = new TestCallControl(log, control, deviceIdentifier, indexes, logHandler, viewHandler);
                    return Typed(call, call.ATSDevice, TestKind.Call, call.HandleServiceAction);

                case ATSDevices.OutputDev when operation == (int)ControlMode.Start:
                    var startup = new StartupDeviceControl(log, control, deviceIdentifier, indexes, logHandler, viewHandler);
                    return Typed(startup, startup.ATSDevice, ControlMode.Start, startup.HandleServiceAction);

                case ATSDevices.TriggerDev when Enum.IsDefined(typeof(OutputTrigger), operation):
                    return Iterated(new OutputTriggerControl(log, control, deviceIdentifier, (OutputTrigger)operation, indexes, progressHandler, logHandler));

                case ATSDevices.LRUDP when operation == (int)CameraOperationMode.RangeTest:
                    var range = new RangeTestController(log, control, deviceIdentifier, indexes, logHandler, viewHandler, new DeviceStatusItem(device, controller.GetAtsDevice(device)));
                    return Typed(range, range.ATSDevice, CameraOperationMode.RangeTest, range.HandleServiceAction);

                case ATSDevices.Pir when operation == (int)CameraOperationMode.Standard:
                    var camera = new PirCamController(log, control, deviceIdentifier, indexes, logHandler, viewHandler);
                    return Typed(camera, camera.ATSDevice, CameraOperationMode.Standard, camera.HandleServiceAction);

                case ATSDevices.UserDev when Enum.IsDefined(typeof(SmsAction), operation):
                    return Iterated(new SmsControl(log, control, deviceIdentifier, (SmsAction)operation, indexes, progressHandler, logHandler));

                case ATSDevices.PanelDev when operation == (int)InvertedWalkTestArgs.Reset:
                    return Iterated(new InvertedWalktestControl(log, control, deviceIdentifier, InvertedWalkTestArgs.Reset, progressHandler, logHandler));

                case ATSDevices.ZonesDev:
                case ATSDevices.DgpDev:
                case ATSDevices.AdvDGP:
                case ATSDevices.WirelessDGP:
                case ATSDevices.PiDDGP:
                    if (Enum.IsDefined(typeof(OperationKind), operation))
                    {
                        return Iterated(new DeviceOperation(log, control, deviceIdentifier, (OperationKind)operation, (short)device, indexes, progressHandler, logHandler));
                    }

                    return default(Created);

                default:
                    return default(Created);
            }
        }

        private static Created Typed<TCommand>(IFailureCarrier control, ATSDevices device, TCommand command, Action<ServiceActions, object[]> actions) where TCommand : struct
        {
            return new Created
            {
                Control = control,
                Key = new KeyValuePair<int, int>((int)device, (int)(object)command),
                Actions = actions
            };
        }

        private static Created Iterated(IFailureCarrier control)
        {
            return new Created { Control = control };
        }
    }
}
