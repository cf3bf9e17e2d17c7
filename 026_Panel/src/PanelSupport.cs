// Classes and halves of classes the panel engine's files call but no file of this part declares; written from their
// callers in the plainest form. Where a class is only built from a definition node whose element name is hidden
// (StringResolver), the node is kept and the job stops there (see the README).
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Xml;
using Ace;
using Classic.Panel;
using Classic.Panel.Connection;
using Classic.Panel.Diagnostics;
using Classic.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// Event-record definitions by message id (GroupDefinition per id). The definitions resource's name is hidden, so the
/// table starts empty and live events without a definition are passed over, as DispatchLiveEvent codes it.
/// </summary>
internal sealed class ResourceDefinitionLoader
{
    internal readonly Dictionary<string, GroupDefinition> definitions = new Dictionary<string, GroupDefinition>();
}

internal enum EventOptions { None }

internal enum StatusCode { None, Done }

internal enum AccessLevel { User, Engineer }

internal enum DisplayMode { All, Basic, Advanced }

/// <summary>
/// The download half of an XmlSection (DB rows to panel messages), built from a definition node.
/// </summary>
internal sealed class CommandExecutor
{
    private readonly XmlNode node;
    private Dictionary<int, Dictionary<string, IMessage>> messageCache;

    internal CommandExecutor(XmlNode node)
    {
        this.node = node;
    }

    internal void SetMessageCache(Dictionary<int, Dictionary<string, IMessage>> cache)
    {
        messageCache = cache;
    }

    internal void ExecuteAndSend(IDbCommand command, PrepareData prepareData, ExecutionContext context)
    {
        throw new NotSupportedException("Download layout '" + node.Name + "' is not known to this build");
    }
}

/// <summary>
/// The unit-device part of a poll (DevicePollRunner), built from a definition node.
/// </summary>
internal sealed class ResultWriter
{
    private readonly XmlNode node;

    internal ResultWriter(XmlNode node)
    {
        this.node = node;
    }

    internal void ExecuteUnits(IDbCommand command, ExecutionContext context)
    {
        throw new NotSupportedException("Unit layout '" + node.Name + "' is not known to this build");
    }
}

/// <summary>
/// The read half of a UnitDeviceTransfer, built from a definition node.
/// </summary>
internal sealed class CommandTemplate
{
    private readonly XmlNode node;
    private readonly string deviceType;

    internal CommandTemplate(XmlNode node, string deviceType)
    {
        this.node = node;
        this.deviceType = deviceType;
    }

    internal void Execute(IDbCommand command, PrepareData prepareData, ClassicConnection connection, Dictionary<string, object> parameters,
        Dictionary<string, object> clientParameters, int beginIndex, int endIndex, IUdProgressIndicator progress, Func<string, string> nameConvertor,
        ZalvaRel.IntegerIterator indexes)
    {
        throw new NotSupportedException("Read layout '" + node.Name + "' of " + deviceType + " is not known to this build");
    }
}

/// <summary>
/// One SPR section of the plug-in description report (ReportWriter).
/// </summary>
internal sealed class DiagnosticsSectionWriter
{
    private readonly DiagnosticsEngine diagnostics;
    private readonly XmlNode node;

    internal DiagnosticsSectionWriter(DiagnosticsEngine diagnostics, XmlNode node)
    {
        this.diagnostics = diagnostics;
        this.node = node;
    }

    /// <summary>
    /// Writes the section's definition node as it stands.
    /// </summary>
    internal void WriteSection(XmlWriter writer, IDbCommand command, int panelId, LabelCatalog settings)
    {
        node.WriteTo(writer);
    }
}

/// <summary>
/// Diagnostics checks the engine lists whose definitions this build doesn't hold: they add nothing.
/// </summary>
internal sealed class DiagnosticsCommand : DiagnosticTestBase
{
    internal DiagnosticsCommand(DiagnosticsEngine engine) : base(engine, "DIAG_COMMANDS", "DIAG_COMMANDS")
    {
    }
}

internal sealed class DiagnosticsStatusWriter : DiagnosticTestBase
{
    internal DiagnosticsStatusWriter(DiagnosticsEngine engine) : base(engine, "DIAG_STATUS", "DIAG_STATUS")
    {
    }
}

/// <summary>
/// Status flags of a device, read through a status request per device type; ResetErrors clears that request's errors.
/// </summary>
internal sealed class AtsFlagsUpdater : IFlagsUpdater
{
    private readonly ClassicConnection connection;
    private readonly Dictionary<ATSDevices, StatusRequest> requests = new Dictionary<ATSDevices, StatusRequest>();

    internal AtsFlagsUpdater(ClassicConnection connection)
    {
        this.connection = connection;
    }

    private StatusRequest GetRequest(ATSDevices dev)
    {
        StatusRequest request;
        if (!requests.TryGetValue(dev, out request))
        {
            request = new StatusRequest();
            requests.Add(dev, request);
        }
        return request;
    }

    public IDictionary<string, bool> GetStatusFlags(ATSDevices dev, int deviceId, Action<int, string> info, Action<Exception> warn)
    {
        return GetRequest(dev).Request(deviceId, connection, info, warn);
    }

    public void ResetErrors(ATSDevices dev)
    {
        GetRequest(dev).ClearErrors();
    }
}

/// <summary>
/// Panel commands of the set operations whose message names this code doesn't show: each is logged and reported as
/// not done.
/// </summary>
internal static class PanelCommandSender
{
    internal static bool TrySendStatus(IUdFailureLog failureLog, IPanelConnection connection, int value)
    {
        return NotSent(failureLog, "status " + value);
    }

    internal static bool TrySendReset(IUdFailureLog failureLog, IPanelConnection connection)
    {
        return NotSent(failureLog, "reset");
    }

    private static bool NotSent(IUdFailureLog failureLog, string what)
    {
        if (failureLog.LogOn)
        {
            failureLog.Write("Panel command '" + what + "' has no message in this build");
        }
        return false;
    }
}

/// <summary>
/// Link checks: both ask the panel for its connected status (ConnectionProbe2).
/// </summary>
internal static class ConnectionHeartbeat
{
    internal static bool Probe(IUdFailureLog failureLog, IPanelConnection connection)
    {
        return ConnectionProbe2.TryPing(failureLog, connection);
    }
}

internal static class ConnectionProbe
{
    internal static bool TestConnection(IUdFailureLog failureLog, IPanelConnection connection)
    {
        return ConnectionProbe2.TryPing(failureLog, connection);
    }
}

/// <summary>
/// The event log upload (Program.RunMaintenance): reads the panel's event buffer (ClassicPanelSource, whose snapshot and
/// item names are hidden strings) and stores its events in PANELEVENTS, the table the event log view lists and purges,
/// decoded as the live events are (the link's event definitions; an event without one is passed over).
/// </summary>
internal sealed class StatusRecorder
{
    private readonly ClassicConnection connection;
    private readonly int panelId;
    private readonly IDbConnection dbConnection;
    private readonly IUdProgressIndicator progress;

    internal StatusRecorder(ClassicConnection connection, int panelId, IDbConnection dbConnection, IUdProgressIndicator progress)
    {
        this.connection = connection;
        this.panelId = panelId;
        this.dbConnection = dbConnection;
        this.progress = progress;
    }

    internal void RecordAll()
    {
        Record(new ClassicPanelSource(connection));
    }

    /// <summary>
    /// Fetches the buffer's missing slots, reporting the share in, then stores its events oldest first, each with what
    /// a live event carries: its slot as ID, its definition's priority as type, its options, its values and their
    /// kinds, and its key.
    /// </summary>
    internal void Record(MessageBuffer buffer)
    {
        int count = buffer.SlotCount();
        while (buffer.FetchMissing() > 0)
        {
            progress.Progress((count - buffer.CountMissing()) * 100 / count, null);
        }
        foreach (KeyValuePair<int, IMessage> slot in buffer.EnumerateMessages())
        {
            ParsedRecord record = connection.ParseEvent(slot.Value);
            if (record == null)
            {
                continue;
            }
            using (IDbCommand command = dbConnection.CreateCommand())
            {
                command.CommandText = "INSERT INTO PANELEVENTS (PANID, EVT_TIME, ID, EVT_TYPE_ID, EVB_TYPE_ID, EVT_ID1, EVT_DATA1, EVT_ID2, EVT_DATA2, EVT_ID3, EVT_DATA3, EVT_ID4, EVT_DATA4, EVT_ID5, EVT_DATA5, SERVER_TIME, MISC_DATA) " +
                    "VALUES (@PANID, @EVT_TIME, @ID, @EVT_TYPE_ID, @EVB_TYPE_ID, @EVT_ID1, @EVT_DATA1, @EVT_ID2, @EVT_DATA2, @EVT_ID3, @EVT_DATA3, @EVT_ID4, @EVT_DATA4, 0, '', @SERVER_TIME, @MISC_DATA)";
                command.AddParameter("@PANID", DbType.Int32).Value = panelId;
                command.AddParameter("@EVT_TIME", DbType.DateTime).Value = record.GetTimestamp();
                command.AddParameter("@ID", DbType.Int32).Value = slot.Key;
                command.AddParameter("@EVT_TYPE_ID", DbType.Int32).Value = record.Rank();
                command.AddParameter("@EVB_TYPE_ID", DbType.Int32).Value = record.Flags();
                int[] kinds = { record.FirstRawValue(), record.SecondRawValue(), record.ThirdRawValue(), record.FourthRawValue() };
                int[] values = { record.FirstValue(), record.SecondValue(), record.ThirdValue(), record.FourthValue() };
                for (int i = 0; i < 4; i++)
                {
                    command.AddParameter("@EVT_ID" + (i + 1), DbType.Int32).Value = kinds[i];
                    command.AddParameter("@EVT_DATA" + (i + 1), DbType.String).Value = values[i].ToString();
                }
                command.AddParameter("@SERVER_TIME", DbType.DateTime).Value = DateTime.Now;
                command.AddParameter("@MISC_DATA", DbType.String).Value = record.GetKey();
                command.ExecuteNonQuery();
            }
        }
    }
}

internal sealed partial class DeviceQuery
{
    internal enum DeviceKind { Default, MissingPartd }

    /// <summary>
    /// Status messages by address for the context's iterator.
    /// </summary>
    internal Dictionary<int, IMessage> GetDeviceStatus(ExecutionContext context)
    {
        return QueryRanges(context);
    }
}

sealed partial class DeviceMessageCollector
{
    private sealed partial class DeviceSpec
    {
        private void SetName(string value) { myName = value; }
        private void SetLineXpath(string value) { myLineXpath = value; }
        private void SetAddressType(string value) { myAddressType = value; }
        private void SetOutDevice(int value) { myOutDevice = value; }
        private void SetInDevice(int value) { myInDevice = value; }

        /// <summary>
        /// The spec covers the addresses from its first to its last device.
        /// </summary>
        internal bool Includes(int address)
        {
            return address >= myOutDevice && address <= myInDevice;
        }

        internal DeviceQuery GetTable(DeviceNames names)
        {
            return new DeviceQuery(myName, myLineXpath, myAddressType, names);
        }
    }
}

internal sealed partial class MessageRouter
{
    private sealed partial class RouteFilter
    {
        internal bool Matches(MessageCommand command)
        {
            return command.GetIndex() == Kind;
        }
    }
}

namespace Classic.Panel.Connection
{
    public partial class ClassicConnection
    {
        /// <summary>
        /// An event message decoded as DispatchLiveEvent decodes the live ones; null for one without a definition.
        /// </summary>
        internal ParsedRecord ParseEvent(Ace.IMessage message)
        {
            return definitionLoader.definitions.ContainsKey(message.Info.Id) ? new ParsedRecord(definitionLoader, message, 0, default(EventOptions), null) : null;
        }

        private sealed partial class FireAndForgetState
        {
            /// <summary>
            /// Puts the panel's polling in the background into live-log mode or back to default.
            /// </summary>
            public void Run(object state)
            {
                ((IPanelConnection)owner).SetLiveEventLog(enabled);
            }
        }
    }
}

namespace Classic.Panel
{
    public partial class DeviceNames
    {
        private sealed partial class RequestRule
        {
            private void SetName(string value) { _name = value; }
            private void SetPropertyName(string value) { _propertyName = value; }
            private void SetPropertyValue(string value) { _propertyValue = value; }

            internal string GetDeviceName()
            {
                return _name;
            }

            /// <summary>
            /// A rule matches when the named value (from the buffer data, else from the message) reads as its value.
            /// </summary>
            internal bool IsOfType(Dictionary<string, object> customBufferData, IMessage message)
            {
                object value;
                if (customBufferData != null && customBufferData.TryGetValue(_propertyName, out value))
                {
                    return string.Equals(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), _propertyValue);
                }
                if (message != null && message.Info.Properties[_propertyName] != null)
                {
                    return string.Equals(Convert.ToString(message.GetProperty(_propertyName, 0, typeof(string)), System.Globalization.CultureInfo.InvariantCulture), _propertyValue);
                }
                return false;
            }
        }
    }
}

namespace Ace
{
    /// <summary>
    /// Which way a message went, for the probe's trace.
    /// </summary>
    internal enum MessageDirection { Outgoing, Incomming }
}

/// <summary>
/// The driver file's message types (065) carry no direction; every message the probe traces is a panel reply.
/// </summary>
internal static class MessageInfoDirection
{
    extension(IMessageInfo info)
    {
        internal MessageDirection Direction => MessageDirection.Incomming;
    }
}
