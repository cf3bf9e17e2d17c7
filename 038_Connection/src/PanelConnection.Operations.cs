// PanelConnection's operations whose sessions no part holds (log upload, master key change,
// firmware, device and controller upgrades, controller reads and writes), written from
// PanelConnection's calls on the session framework (PanelConnection.Framework.cs), as BraleNix 006's
// PanelConnection.Upgrade.cs is. Their panel messages are named only by the family's message driver
// file, which is in no part: they are named here in the "$." form of the family's other batch
// messages (PanelConnection.Batch.*.cs), so a real panel may differ. The log entries carry the
// properties of the panel's event message (PanelDeviceCache's log handler) and go to the event table
// the log view reads (037, EVENT); the controllers' records move through their polling sessions.
using System;
using System.Collections.Generic;
using System.Data;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

/// <summary>
/// Upload of the panel's event log into the database: the entries after the last one stored are
/// read one by one ("$.PanelReadLog" for entry "n") until the panel has no more (fault 5).
/// </summary>
internal sealed partial class EventDetails : PanelJobOperation
{
    private readonly IDbConnection database;

    internal EventDetails(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress) : base(connection, progress, PanelPermissions.LogRead, PanelPermissions.None, "LogRead")
    {
        this.database = database;
    }

    protected override void RunUpload()
    {
        PanelConnection connection = GetContext();
        int count = 0;
        for (int entry = ReadLastStored() + 1; ; entry++)
        {
            IMessage request = connection.CreateMessage("$.PanelReadLog");
            request.SetProperty("n", 0, entry);
            IMessage logEvent;
            try
            {
                logEvent = connection.EndReceiveMessage(connection.BeginSendMessage(request, null));
            }
            catch (AtsFaultException fault) when (fault.Code == 5)
            {
                // 5: the panel has no event there.
                break;
            }
            Store(entry, logEvent);
            count++;
            GetProgressIndicator()?.Progress(0, count % 10 == 0 ? count.ToString() : null);
        }
    }

    private int ReadLastStored()
    {
        using (IDbCommand command = database.CreateCommand())
        {
            command.CommandText = "SELECT MAX([LogIndex]) FROM [EVENT] WHERE [PanelId] = @panelId";
            AddParameter(command, "@panelId", DbType.Int32, GetContext().GetDeviceIdentifier());
            object last = command.ExecuteScalar();
            return last == null || last is DBNull ? 0 : Convert.ToInt32(last);
        }
    }

    private void Store(int entry, IMessage logEvent)
    {
        using (IDbCommand command = database.CreateCommand())
        {
            command.CommandText = "INSERT INTO [EVENT] ([PanelId], [LogIndex], [Time], [EventTypeId], [Source], [Module], [State], [Data], [ExtraUser], [EventText], [Details]) " +
                "VALUES (@panelId, @logIndex, @time, @eventTypeId, @source, @module, @state, @data, @extraUser, @eventText, @details)";
            AddParameter(command, "@panelId", DbType.Int32, GetContext().GetDeviceIdentifier());
            AddParameter(command, "@logIndex", DbType.Int32, entry);
            AddParameter(command, "@time", DbType.DateTime, logEvent.GetProperty(StringResolver.Lookup(1061047734), 0, typeof(DateTime)));
            AddParameter(command, "@eventTypeId", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047782), 0, typeof(int)));
            AddParameter(command, "@source", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047718), 0, typeof(int)));
            AddParameter(command, "@module", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047689), 0, typeof(int)));
            AddParameter(command, "@state", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047702), 0, typeof(int)));
            AddParameter(command, "@data", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047704), 0, typeof(int)));
            AddParameter(command, "@extraUser", DbType.Int32, logEvent.GetProperty(StringResolver.Lookup(1061047766), 0, typeof(int)));
            AddParameter(command, "@eventText", DbType.String, EventLogUtils.SerializeDetails(Create(logEvent, true)));
            AddParameter(command, "@details", DbType.Int64, GetSequenceNumber(logEvent));
            command.ExecuteNonQuery();
        }
    }

    private static void AddParameter(IDbCommand command, string name, DbType type, object value)
    {
        IDbDataParameter parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.DbType = type;
        parameter.Value = value ?? DBNull.Value;
        command.Parameters.Add(parameter);
    }
}

/// <summary>
/// Change of the panel's master encryption key: the mode and the new keys ("Key", one entry each)
/// in one request.
/// </summary>
internal sealed class MasterKeyChangeOperation : PanelJobOperation
{
    private readonly EncryptionMode encryptionMode;
    private readonly string[] passwords;

    internal MasterKeyChangeOperation(PanelConnection connection, IUdProgressIndicator progress, EncryptionMode encryptionMode, string[] passwords) : base(connection, progress, PanelPermissions.Upload, PanelPermissions.None, "ChangeMasterEncryptionKey")
    {
        this.encryptionMode = encryptionMode;
        this.passwords = passwords;
    }

    protected override void RunUpload()
    {
        IMessage request = GetContext().CreateMessage("$.PanelChangeMasterKey");
        request.SetProperty("Mode", 0, (int)encryptionMode);
        request.Count = passwords.Length;
        for (int key = 0; key < passwords.Length; key++)
        {
            request.SetProperty("Key", key + 1, passwords[key]);
        }
        GetContext().EndReceiveMessage(GetContext().BeginSendMessage(request, null));
    }
}

/// <summary>
/// Upgrade of the panel's firmware with an RFU package, under the RFU's login.
/// </summary>
internal sealed class FirmwareUpgradeOperation : PanelJobOperation
{
    private readonly RfuDetails rfuDetails;
    private readonly byte[] imageData;
    private readonly string login;
    private readonly string password;

    internal FirmwareUpgradeOperation(PanelConnection connection, IUdProgressIndicator progress, RfuDetails rfuDetails, byte[] imageData, string login, string password) : base(connection, progress, PanelPermissions.FirmwareUpgrade, PanelPermissions.None, "FirmwareUpgrade")
    {
        this.rfuDetails = rfuDetails;
        this.imageData = imageData;
        this.login = login;
        this.password = password;
    }

    internal override KeyValuePair<string, string>? GetHeader()
    {
        return new KeyValuePair<string, string>(login, password);
    }

    protected override void RunUpload()
    {
        FirmwareTransfer.Send(GetContext(), 0, rfuDetails.GetModel(), rfuDetails.GetVersion(), imageData, percent => GetProgressIndicator()?.Progress(percent, null));
    }
}

/// <summary>
/// Upgrade of a device on the panel's bus with a firmware package (the package names its device).
/// </summary>
internal sealed class DeviceUpgradeOperation : PanelJobOperation
{
    private readonly byte[] imageData;
    private readonly string login;
    private readonly string password;

    internal DeviceUpgradeOperation(PanelConnection connection, IUdProgressIndicator progress, byte[] imageData, string login, string password) : base(connection, progress, PanelPermissions.FirmwareUpgrade, PanelPermissions.None, "DeviceUpgrade")
    {
        this.imageData = imageData;
        this.login = login;
        this.password = password;
    }

    internal override KeyValuePair<string, string>? GetHeader()
    {
        return new KeyValuePair<string, string>(login, password);
    }

    protected override void RunUpload()
    {
        FirmwareTransfer.Send(GetContext(), 0, null, null, imageData, percent => GetProgressIndicator()?.Progress(percent, null));
    }
}

/// <summary>
/// Sends an image to the panel (target 0) or to one of its controllers: the start with its size,
/// its blocks (each answered before the next) and the end.
/// </summary>
internal static class FirmwareTransfer
{
    // The panel takes at most this many bytes in one block request.
    private const int BlockSize = 128;

    internal static void Send(PanelConnection connection, int target, string hardware, string version, byte[] image, Action<int> progress)
    {
        IMessage start = connection.CreateMessage("$.PanelUpgradeStart");
        start.SetProperty("Target", 0, target);
        start.SetProperty("Size", 0, image.Length);
        if (hardware != null) start.SetProperty("Hardware", 0, hardware);
        if (version != null) start.SetProperty("Version", 0, version);
        connection.EndReceiveMessage(connection.BeginSendMessage(start, null));

        for (int offset = 0; offset < image.Length; offset += BlockSize)
        {
            int count = Math.Min(BlockSize, image.Length - offset);
            byte[] block = new byte[count];
            Buffer.BlockCopy(image, offset, block, 0, count);
            IMessage request = connection.CreateMessage("$.PanelUpgradeBlock");
            request.SetProperty("Target", 0, target);
            request.SetProperty("Offset", 0, offset);
            request.SetProperty("Data", 0, block);
            connection.EndReceiveMessage(connection.BeginSendMessage(request, null));
            progress((offset + count) * 100 / image.Length);
        }

        IMessage end = connection.CreateMessage("$.PanelUpgradeEnd");
        end.SetProperty("Target", 0, target);
        connection.EndReceiveMessage(connection.BeginSendMessage(end, null));
    }
}

/// <summary>
/// Read and write of the panel's access-control controllers (CDC): each controller's records move
/// through its polling session (PanelPollingSession), which is behind its licence.
/// </summary>
internal static class CdcOperations
{
    internal sealed class CdcReadOperation : CdcOperation
    {
        internal CdcReadOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, int[] indexes) : base(database, connection, progress, PanelPermissions.Download, "CDCRead", indexes, false)
        {
        }
    }

    internal sealed class CdcWriteOperation : CdcOperation
    {
        internal CdcWriteOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, int[] indexes) : base(database, connection, progress, PanelPermissions.Upload, "CDCWrite", indexes, true)
        {
        }
    }

    /// <summary>
    /// Reads or writes each controller through its polling session, its licence read from the
    /// panel login's code.
    /// </summary>
    internal abstract class CdcOperation : PanelJobOperation
    {
        private readonly IDbConnection database;
        private readonly int[] indexes;
        private readonly bool write;

        protected CdcOperation(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, PanelPermissions required, string name, int[] indexes, bool write) : base(connection, progress, required, PanelPermissions.None, name)
        {
            this.database = database;
            this.indexes = indexes;
            this.write = write;
        }

        protected override void RunUpload()
        {
            PanelConnection connection = GetContext();
            foreach (int index in indexes)
            {
                new PanelPollingSession(ReportError, database, index, connection, connection.CreateDgpDeviceInternal(index), connection.GetDevicePassword(ReportError)).Run(GetFlags(), write, GetProgressIndicator());
            }
        }
    }
}
