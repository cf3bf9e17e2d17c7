// The panel operations CDC4Connection starts, written from its calls on the connection's session framework: each
// runs as a ControlSession, which owns the connection while it works (a command & control session running at the
// same time is refused by SetActiveControl), and exchanges its messages through the connection's SendMessage.
// The messages of the log upload, the firmware transfer and the panel id and path key changes are named by the
// family's message driver file, which is missing (its name is a hidden string): they are named here after what
// they do, as 006 PanelConnection.Upgrade.cs names BraleNix's; a real panel may differ. The device commands are
// PropertyUpdater routes (OperationDispatcher below), the status flags PanelCommandBase's commands.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using Ace;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Control.Commands;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace SYTELOR.Panel.Connection
{
    /// <summary>
    /// Reads a device's status flags through the panel command of its kind (PanelCommandBase): the
    /// infrastructure's table loads (CdcPanelCommand), the panel's profile (DisplayNameMap) and a module's
    /// states (LocalizedTexts). A device kind without a command has no flags.
    /// </summary>
    internal sealed class FlagsUpdater : IFlagsUpdater
    {
        private readonly CDC4Connection owner;
        private readonly Dictionary<CDC4Devices, PanelCommandBase> commands = new Dictionary<CDC4Devices, PanelCommandBase>
        {
            { CDC4Devices.SYTELOR_Infrastructure, new CdcPanelCommand() },
            { CDC4Devices.Panel, new DisplayNameMap() },
            { CDC4Devices.SYTELOR_Scr_Module, new LocalizedTexts() }
        };

        internal FlagsUpdater(CDC4Connection owner)
        {
            this.owner = owner;
        }

        public IDictionary<string, bool> GetStatusFlags(CDC4Devices dev, int deviceId, int auxIndex, Action<int, string> info, Action<Exception> warn)
        {
            PanelCommandBase command;
            if (!commands.TryGetValue(dev, out command))
            {
                return new Dictionary<string, bool>();
            }
            return command.Execute(deviceId, auxIndex, owner, info, warn);
        }

        /// <summary>
        /// Forgets the status codes already reported for the kind, so they are reported again.
        /// </summary>
        public void ResetErrors(CDC4Devices dev)
        {
            PanelCommandBase command;
            if (commands.TryGetValue(dev, out command))
            {
                command.ClearRecorded();
            }
        }
    }

    /// <summary>
    /// Runs a device command: the route table maps each device kind to its commands (PropertyUpdater, by command
    /// id), as Classic's MessageRouter does. The panel's commands are the view's (time, secure data, battery test);
    /// the door, reader, controller, lift and floor commands are the family's command lists
    /// (SYTELOR.Utilities.Control.Commands), each sending the message named after its device and command with the
    /// device's number.
    /// </summary>
    internal static class OperationDispatcher
    {
        private static readonly Dictionary<CDC4Devices, List<PropertyUpdater>> Routes = CreateRoutes();

        private static Dictionary<CDC4Devices, List<PropertyUpdater>> CreateRoutes()
        {
            var routes = new Dictionary<CDC4Devices, List<PropertyUpdater>>
            {
                {
                    CDC4Devices.Panel, new List<PropertyUpdater>
                    {
                        new PropertyUpdater((int)PanelCommand.SetTimeAndDate, MessageKind.SetDateTime, PanelCommand.SetTimeAndDate.ToString(), null),
                        new PropertyUpdater((int)PanelCommand.SecureDataForReaders, MessageKind.Login, PanelCommand.SecureDataForReaders.ToString(), null),
                        new PropertyUpdater((int)PanelCommand.BatteryTest, MessageKind.SetOutput, PanelCommand.BatteryTest.ToString(), null),
                        new PropertyUpdater((int)PanelCommand.SecureDataForReadersEx, MessageKind.LoginWithSettings, PanelCommand.SecureDataForReadersEx.ToString(), null)
                    }
                }
            };
            AddRoutes<DoorCommand>(routes, CDC4Devices.DevDoor, "Door", "DoorId");
            AddRoutes<RASCommand>(routes, CDC4Devices.RasDev, "Ras", "RasId");
            AddRoutes<DGPCommand>(routes, CDC4Devices.DGPDev, "Dgp", "DgpId");
            AddRoutes<LiftCommand>(routes, CDC4Devices.DevLift, "Lift", "LiftId");
            AddRoutes<FloorCommand>(routes, CDC4Devices.DevFloor, "Floor", "FloorId");
            return routes;
        }

        private static void AddRoutes<TCommand>(Dictionary<CDC4Devices, List<PropertyUpdater>> routes, CDC4Devices device, string prefix, string numberProperty)
        {
            var commands = new List<PropertyUpdater>();
            foreach (TCommand command in Enum.GetValues(typeof(TCommand)))
            {
                int id = Convert.ToInt32(command);
                if (id != 0)
                {
                    commands.Add(new PropertyUpdater(id, MessageKind.None, prefix + command, numberProperty));
                }
            }
            routes.Add(device, commands);
        }

        /// <summary>
        /// Runs the command on each device of the list, one after the other (the panel's commands name no device
        /// and run once); a command the table lacks is reported through failed.
        /// </summary>
        internal static void Execute(CDC4Devices category, int ordinal, int[] siteIndices, CDC4Connection connection, Action<int, string> succeeded, Action<Exception> failed, object[] parameter)
        {
            List<PropertyUpdater> commands;
            PropertyUpdater command = Routes.TryGetValue(category, out commands) ? commands.Find(route => route.GetTypeId() == ordinal) : null;
            if (command == null)
            {
                failed?.Invoke(new NotSupportedException(category + "/" + ordinal));
                return;
            }
            foreach (int id in siteIndices ?? new int[1])
            {
                command.Execute(connection, id, succeeded, failed, parameter);
            }
        }
    }

    internal static class GetOperations
    {
        /// <summary>
        /// The panel's state as the connection knows it: what its probe discovered.
        /// </summary>
        internal static object PanelStatus(CDC4Connection connection)
        {
            return connection.Info;
        }
    }

    /// <summary>
    /// The message's data: the bytes its factory stores it as.
    /// </summary>
    internal static class MessageData
    {
        internal static byte[] GetData(this IMessage message)
        {
            using (var stream = new MemoryStream())
            {
                message.Factory.StoreMessage(stream, message);
                return stream.ToArray();
            }
        }
    }

    /// <summary>
    /// An operation on the panel: run on a worker thread as the connection's owner, its messages exchanged in
    /// turn; a message the panel doesn't answer fails it.
    /// </summary>
    internal abstract class PanelOperation : ControlSession
    {
        protected PanelOperation(CDC4Connection connection, IUdProgressIndicator progress)
            : base(connection, progress)
        {
        }

        protected abstract Task ExecuteAsync();

        protected override void RunWorkLoop()
        {
            ExecuteAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs the operation; the task ends with it.
        /// </summary>
        internal Task Start()
        {
            return Task.Run(() => Run(null));
        }

        protected async Task<IMessage> Exchange(IMessage request)
        {
            IMessage reply = await GetConnection().SendMessage(request);
            if (reply == null)
            {
                throw new IOException(Messages.BadComms());
            }
            return reply;
        }

        protected void Report(int percent, string message)
        {
            GetProgressIndicator()?.Progress(percent, message);
        }
    }

    /// <summary>
    /// Reads the panel's event log into PANELEVENTS: event after event from the first, each reply an event
    /// message of the family's event index, decoded as the live events are (DeviceRecord); a reply that is no
    /// event ends the log.
    /// </summary>
    internal sealed class LogUploadOperation : PanelOperation
    {
        private readonly IDbConnection database;

        internal LogUploadOperation(CDC4Connection connection, IDbConnection conn, IUdProgressIndicator progress)
            : base(connection, progress)
        {
            database = conn;
        }

        protected override async Task ExecuteAsync()
        {
            var index = new ConfigIndex();
            Report(0, null);
            for (int number = 0; ; number++)
            {
                IMessage request = GetConnection().CreateMessage("EventLogRead");
                request.SetProperty("EventIndex", 0, number);
                IMessage reply = await Exchange(request);
                if (!index.ContainsEntry(reply.Info.Id))
                {
                    break;
                }
                Store(new DeviceRecord(index, reply, number, SnapshotKind.Log));
                Report(number % 100, null);
            }
            Report(100, null);
        }

        private void Store(DeviceRecord record)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = "INSERT INTO PANELEVENTS (PANID, EVT_TIME, ID, EVT_TYPE_ID, EVB_TYPE_ID, EVT_ID1, EVT_DATA1, EVT_ID2, EVT_DATA2, EVT_ID3, EVT_DATA3, EVT_ID4, EVT_DATA4, EVT_ID5, EVT_DATA5, SERVER_TIME, MISC_DATA) " +
                    "VALUES (@PANID, @EVT_TIME, @ID, @EVT_TYPE_ID, @EVB_TYPE_ID, @EVT_ID1, @EVT_DATA1, @EVT_ID2, @EVT_DATA2, @EVT_ID3, @EVT_DATA3, @EVT_ID4, @EVT_DATA4, @EVT_ID5, @EVT_DATA5, @SERVER_TIME, @MISC_DATA)";
                command.AddParameter("@PANID", DbType.Int32).Value = GetConnection().GetPanelId();
                command.AddParameter("@EVT_TIME", DbType.DateTime).Value = record.GetTimestamp();
                command.AddParameter("@ID", DbType.Int32).Value = record.GetCode();
                command.AddParameter("@EVT_TYPE_ID", DbType.Int32).Value = record.GetKind();
                command.AddParameter("@EVB_TYPE_ID", DbType.Int32).Value = record.GetVersion();
                int[] kinds = { record.GetKindAt1(), record.GetKindAt2(), record.GetKindAt3(), record.GetKindAt4(), record.GetKindAt5() };
                int[] values = { record.GetValueAt1(), record.GetValueAt2(), record.GetValueAt3(), record.GetValueAt4(), record.GetValueAt5() };
                for (int i = 0; i < 5; i++)
                {
                    command.AddParameter("@EVT_ID" + (i + 1), DbType.String).Value = kinds[i].ToString();
                    command.AddParameter("@EVT_DATA" + (i + 1), DbType.String).Value = values[i].ToString();
                }
                command.AddParameter("@SERVER_TIME", DbType.DateTime).Value = DateTime.Now;
                command.AddParameter("@MISC_DATA", DbType.String).Value = record.GetSignature() ?? string.Empty;
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Sends a firmware image to the panel: the start (the board it is for and the image's size), the image in
    /// blocks, each answered before the next, then the end.
    /// </summary>
    internal sealed class FirmwareUpgradeOperation : PanelOperation
    {
        // The panel takes at most this many bytes in one block request (a frame carries up to 255).
        private const int BlockSize = 128;

        private readonly byte[] imageData;
        private readonly string pcb;

        internal FirmwareUpgradeOperation(IUdProgressIndicator progress, CDC4Connection connection, byte[] imageData, string pcb)
            : base(connection, progress)
        {
            this.imageData = imageData;
            this.pcb = pcb;
        }

        protected override async Task ExecuteAsync()
        {
            IMessage start = GetConnection().CreateMessage("FirmwareUpgradeStart");
            if (!string.IsNullOrEmpty(pcb))
            {
                start.SetProperty("Pcb", 0, pcb);
            }
            start.SetProperty("Size", 0, imageData.Length);
            await Exchange(start);

            for (int done = 0; done < imageData.Length; done += BlockSize)
            {
                int count = Math.Min(BlockSize, imageData.Length - done);
                byte[] block = new byte[count];
                Buffer.BlockCopy(imageData, done, block, 0, count);
                IMessage request = GetConnection().CreateMessage("FirmwareUpgradeBlock");
                request.SetProperty("Offset", 0, done);
                request.SetProperty("Data", 0, block);
                await Exchange(request);
                Report((done + count) * 100 / imageData.Length, null);
            }

            await Exchange(GetConnection().CreateMessage("FirmwareUpgradeEnd"));
        }
    }

    /// <summary>
    /// Changes the panel's identifier (its account code); once the panel has taken it, succeeded commits it on
    /// the host's side.
    /// </summary>
    internal sealed class CommandExecutor : PanelOperation
    {
        private string panelId;
        private Action succeeded;

        internal CommandExecutor(IUdProgressIndicator progress, CDC4Connection connection)
            : base(connection, progress)
        {
        }

        internal Task RunCommandAsync(string panelId, Action succeeded)
        {
            this.panelId = panelId;
            this.succeeded = succeeded;
            return Start();
        }

        protected override async Task ExecuteAsync()
        {
            Report(0, null);
            IMessage request = GetConnection().CreateMessage("ChangePanelId");
            request.SetProperty("PanelId", 0, panelId);
            await Exchange(request);
            succeeded?.Invoke();
            Report(100, null);
        }
    }

    /// <summary>
    /// Changes the encryption of a communication path: its type and key.
    /// </summary>
    internal sealed class EncryptionKeyOperation : PanelOperation
    {
        private int pathIndex;
        private int encryptionType;
        private string encryptionKey;

        internal EncryptionKeyOperation(IUdProgressIndicator progress, CDC4Connection connection)
            : base(connection, progress)
        {
        }

        internal Task Start(int pathIndex, int encryptionType, string encryptionKey)
        {
            this.pathIndex = pathIndex;
            this.encryptionType = encryptionType;
            this.encryptionKey = encryptionKey;
            return Start();
        }

        protected override async Task ExecuteAsync()
        {
            Report(0, null);
            IMessage request = GetConnection().CreateMessage("ChangePathKey");
            request.SetProperty("PathIndex", 0, pathIndex);
            request.SetProperty("EncryptionType", 0, encryptionType);
            request.SetProperty("EncryptionKey", 0, encryptionKey ?? string.Empty);
            await Exchange(request);
            Report(100, null);
        }
    }
}
