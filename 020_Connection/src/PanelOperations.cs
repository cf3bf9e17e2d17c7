using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;

namespace SYTELOR.Panel.Connection
{
    // The panel operations CDC4Connection starts, written from its calls. The messages each operation
    // exchanges with the panel (log blocks, firmware image transfer, panel id and path key changes,
    // device commands) are named nowhere in the tree: each one reports that through its task or its
    // error callback.

    /// <summary>
    /// Reads a device's status flags through the panel's status command.
    /// </summary>
    internal sealed class FlagsUpdater : IFlagsUpdater
    {
        private readonly CDC4Connection owner;

        internal FlagsUpdater(CDC4Connection owner)
        {
            this.owner = owner;
        }

        public IDictionary<string, bool> GetStatusFlags(CDC4Devices dev, int deviceId, int auxIndex, Action<int, string> info, Action<Exception> warn)
        {
            warn?.Invoke(new NotSupportedException(dev.ToString()));
            return new Dictionary<string, bool>();
        }

        public void ResetErrors(CDC4Devices dev)
        {
        }
    }

    internal static class OperationDispatcher
    {
        internal static void Execute(CDC4Devices category, int ordinal, int[] siteIndices, CDC4Connection connection, Action<int, string> succeeded, Action<Exception> failed, object[] parameter)
        {
            failed?.Invoke(new NotSupportedException(category + "/" + ordinal));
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

    internal sealed class LogUploadOperation
    {
        internal LogUploadOperation(CDC4Connection connection, IDbConnection conn, IUdProgressIndicator progress)
        {
        }

        internal Task Start()
        {
            return Fail("LogUploadOperation");
        }

        internal static Task Fail(string operation)
        {
            var result = new TaskCompletionSource<bool>();
            result.SetException(new NotSupportedException(operation));
            return result.Task;
        }
    }

    internal sealed class FirmwareUpgradeOperation
    {
        internal FirmwareUpgradeOperation(IUdProgressIndicator progress, CDC4Connection connection, byte[] imageData, string pcb)
        {
        }

        internal Task Start()
        {
            return LogUploadOperation.Fail("FirmwareUpgradeOperation");
        }
    }

    internal sealed class CommandExecutor
    {
        internal CommandExecutor(IUdProgressIndicator progress, CDC4Connection connection)
        {
        }

        internal Task RunCommandAsync(string panelId, Action succeeded)
        {
            return LogUploadOperation.Fail("CommandExecutor");
        }
    }

    internal sealed class EncryptionKeyOperation
    {
        internal EncryptionKeyOperation(IUdProgressIndicator progress, CDC4Connection connection)
        {
        }

        internal Task Start(int pathIndex, int encryptionType, string encryptionKey)
        {
            return LogUploadOperation.Fail("EncryptionKeyOperation");
        }
    }
}
