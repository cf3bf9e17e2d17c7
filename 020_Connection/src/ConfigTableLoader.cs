// The configuration table loader's classes and halves that no part holds, written from their callers
// (CommandBuilder and its steps, RecordSequence, CacheEntryReader, PeriodGrid, RetryCounter, ThreadedCounter):
// the kinds, the entry classes the definition reader yields, the enumerators and handlers, and the session list
// a record sequence runs for a download (panel to database) or an upload (database to panel).
// The definition file holds the tables by hidden element names (StringTable, CacheEntryReader.cs); the names of
// the entry's own values, read below, are named nowhere and are named here after the members that read them.
// The file itself is in no part: SYTELOR.Utilities ships it in its plainest form (ConfigTables.xml, a root).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.XPath;
using Ace;
using SYTELOR.Utilities.Api;
using SYTELOR.Utilities.Cache;
using ZalvaRel;
using ZalvaRel.Configuration;

/// <summary>Which way the loader moves the tables.</summary>
internal enum ConfigSource
{
    /// <summary>From the panel into the database.</summary>
    Download,
    /// <summary>From the database into the panel.</summary>
    Upload
}

/// <summary>What a table column holds.</summary>
internal enum FieldKind
{
    /// <summary>A column without a message value.</summary>
    Valueless,
    /// <summary>A column filled by the database alone.</summary>
    Simple,
    /// <summary>A value of the row, read from and written to the panel's message.</summary>
    Row,
    /// <summary>The board (record sequence) the row belongs to.</summary>
    Board,
    /// <summary>The panel (device) identifier.</summary>
    Device,
    /// <summary>The slot (record number) of the row.</summary>
    Slot
}

/// <summary>The two column types a table names.</summary>
internal enum ColumnType
{
    Text,
    Number
}

/// <summary>
/// A session that runs one action: the status lines and marker steps of the loader. It weighs nothing in the
/// progress.
/// </summary>
internal sealed class ActionStep : IPanelSession
{
    private readonly Action action;

    internal ActionStep(Action action)
    {
        this.action = action;
    }

    int IPanelSession.GetPort()
    {
        return 0;
    }

    int IPanelSession.GetTimeout()
    {
        return 0;
    }

    Task IPanelSession.RunAsync()
    {
        action();
        return Task.FromResult(true);
    }
}

/// <summary>
/// Texts of panel messages for errors and warnings.
/// </summary>
internal static class MessageFormatter
{
    /// <summary>
    /// The message's id and each property it carries, as "id: name=value, …".
    /// </summary>
    internal static string Format(IMessage message)
    {
        var text = new StringBuilder(message.Info.Id);
        string separator = ": ";
        foreach (IPropertyInfo property in message.Info.Properties)
        {
            for (int index = 0; index < Math.Max(1, message.Count); index++)
            {
                if (message.GetPropertyStatus(property.Id, index) != PropertyStatus.Ok)
                {
                    continue;
                }
                object value = message.GetProperty(property.Id, index, typeof(string));
                text.Append(separator).Append(property.Id);
                if (index > 0)
                {
                    text.Append('[').Append(index).Append(']');
                }
                text.Append('=').Append(value);
                separator = ", ";
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// The text of a panel's result code other than 1 (done): the code itself.
    /// </summary>
    internal static string GetResultText(int resultCode)
    {
        return resultCode.ToString(CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// A column of a configuration table: its name, type and kind, and the message property that carries its
/// value (none for the database's own columns).
/// </summary>
internal abstract class LoaderField : IFieldDescriptor, IPropertyAccessor, IIndexedPropertyAccessor
{
    private readonly string name;
    private readonly string property;
    private readonly FieldKind kind;
    private readonly int index;

    protected LoaderField(string name, string property, FieldKind kind, int index)
    {
        this.name = name;
        this.property = property;
        this.kind = kind;
        this.index = index;
    }

    public string GetFieldName()
    {
        return name;
    }

    public virtual DbType GetDbType()
    {
        return DbType.Int32;
    }

    public virtual int GetSize()
    {
        return 0;
    }

    public FieldKind GetFieldKind()
    {
        return kind;
    }

    public virtual object GetDefaultValue()
    {
        return null;
    }

    /// <summary>The panel's own column.</summary>
    public bool IsUsername => kind == FieldKind.Device;

    /// <summary>The column of the row's board.</summary>
    public bool IsSystemId => kind == FieldKind.Board;

    /// <summary>The column of the record number.</summary>
    public bool IsEnquiry => kind == FieldKind.Slot;

    /// <summary>A column the table keeps for itself, not a value of the panel.</summary>
    public bool IsSystem => IsUsername || IsSystemId || IsEnquiry;

    public bool IsReadable => property != null && !IsSystem;

    public bool IsWriteable => IsReadable;

    protected string Property => property;

    protected virtual Type ValueType => typeof(int);

    bool IPropertyAccessor.IsPropertyPresent(IMessage message)
    {
        return property != null && message.GetPropertyStatus(property, index) == PropertyStatus.Ok;
    }

    PropertyStatus IPropertyAccessor.GetPropertyStatus(IMessage message)
    {
        return property == null ? PropertyStatus.Disabled : message.GetPropertyStatus(property, index);
    }

    object IPropertyAccessor.GetPropertyValue(IMessage message)
    {
        return property == null ? null : Read(message, index);
    }

    void IPropertyAccessor.SetPropertyValue(IMessage message, object value)
    {
        if (property != null && value != null && value != DBNull.Value)
        {
            Write(message, index, value);
        }
    }

    PropertyStatus IIndexedPropertyAccessor.GetIndexedStatus(IMessage message, int record)
    {
        return property == null ? PropertyStatus.Disabled : message.GetPropertyStatus(property, record);
    }

    object IIndexedPropertyAccessor.GetIndexedValue(IMessage message, int record)
    {
        return property == null ? null : Read(message, record);
    }

    void IIndexedPropertyAccessor.SetIndexedValue(IMessage message, int record, object value)
    {
        if (property != null && value != null && value != DBNull.Value)
        {
            Write(message, record, value);
        }
    }

    protected virtual object Read(IMessage message, int record)
    {
        return message.GetProperty(property, record, ValueType);
    }

    protected virtual void Write(IMessage message, int record, object value)
    {
        message.SetProperty(property, record, Convert.ChangeType(value, ValueType, CultureInfo.InvariantCulture));
    }
}

/// <summary>A column with no value of its own (an element that names nothing).</summary>
internal struct EmptyEntry : IFieldDescriptor
{
    public string GetFieldName()
    {
        return string.Empty;
    }

    public DbType GetDbType()
    {
        return DbType.Int32;
    }

    public int GetSize()
    {
        return 0;
    }

    public FieldKind GetFieldKind()
    {
        return FieldKind.Valueless;
    }

    public object GetDefaultValue()
    {
        return null;
    }

    public bool IsUsername => false;
    public bool IsSystemId => false;
    public bool IsEnquiry => false;
    public bool IsSystem => true;
    public bool IsReadable => false;
    public bool IsWriteable => false;
}

/// <summary>A column of the given kind that the panel's message doesn't carry.</summary>
internal sealed class KindEntry : LoaderField
{
    internal KindEntry(string name, FieldKind kind) : base(name, null, kind, 0) { }
}

/// <summary>A number of the row, the message's property of that name.</summary>
internal sealed class ValueEntry : LoaderField
{
    internal ValueEntry(string name, string property) : base(name, property, FieldKind.Row, 0) { }
}

/// <summary>The panel's own column (the key of every row), with the property that carries it.</summary>
internal sealed class KeyedEntry : LoaderField
{
    internal KeyedEntry(string name, string property) : base(name, property, FieldKind.Device, 0) { }
}

/// <summary>A text of the row.</summary>
internal sealed class LinkedEntry : LoaderField
{
    internal LinkedEntry(string name, string property) : base(name, property, FieldKind.Row, 0) { }

    protected override Type ValueType => typeof(string);

    public override DbType GetDbType()
    {
        return DbType.String;
    }
}

/// <summary>A number of the row whose property has the column's name.</summary>
internal sealed class NameEntry : LoaderField
{
    internal NameEntry(string name) : base(name, name, FieldKind.Row, 0) { }
}

/// <summary>The board column: which record sequence the row belongs to.</summary>
internal sealed class MappedEntry : LoaderField
{
    internal MappedEntry(string name, string property) : base(name, property, FieldKind.Board, 0) { }
}

/// <summary>The slot column: the row's record number.</summary>
internal sealed class BoundEntry : LoaderField
{
    internal BoundEntry(string name, string property) : base(name, property, FieldKind.Slot, 0) { }
}

/// <summary>A flag of the row.</summary>
internal sealed class PairedEntry : LoaderField
{
    internal PairedEntry(string name, string property) : base(name, property, FieldKind.Row, 0) { }

    protected override Type ValueType => typeof(bool);

    public override DbType GetDbType()
    {
        return DbType.Boolean;
    }
}

/// <summary>A text of the row given as bytes (a code, a key), kept as hex digits.</summary>
internal sealed class TaggedEntry : LoaderField
{
    internal TaggedEntry(string name, string property) : base(name, property, FieldKind.Row, 0) { }

    public override DbType GetDbType()
    {
        return DbType.String;
    }

    protected override object Read(IMessage message, int record)
    {
        var bytes = (byte[])message.GetProperty(Property, record, typeof(byte[]));
        return bytes == null ? null : string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
    }

    protected override void Write(IMessage message, int record, object value)
    {
        string text = value.ToString();
        var bytes = new byte[text.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
        message.SetProperty(Property, record, bytes);
    }
}

/// <summary>A number of the row held at a fixed record of the message.</summary>
internal sealed class IndexedEntry : LoaderField
{
    internal IndexedEntry(string name, int index, string property) : base(name, property, FieldKind.Row, index) { }
}

/// <summary>
/// A text of the row held at a fixed record as bytes: hex digits through the host's converter, or ASCII text.
/// </summary>
internal sealed class ContextEntry : LoaderField
{
    private readonly IHexBytesConverter converter;
    private readonly IAscii2BytesEncoder encoder;

    internal ContextEntry(IHexBytesConverter converter, IAscii2BytesEncoder encoder, string name, int index, string property)
        : base(name, property, FieldKind.Row, index)
    {
        this.converter = converter;
        this.encoder = encoder;
    }

    public override DbType GetDbType()
    {
        return DbType.String;
    }

    protected override object Read(IMessage message, int record)
    {
        var bytes = (byte[])message.GetProperty(Property, record, typeof(byte[]));
        return bytes == null ? null : converter.ConvertToString(bytes);
    }

    protected override void Write(IMessage message, int record, object value)
    {
        string text = value.ToString();
        byte[] bytes;
        if (!converter.TryParse(text, 0, int.MaxValue, out bytes))
        {
            bytes = new byte[text.Length];
            encoder.TryEncode(text, bytes);
        }
        message.SetProperty(Property, record, bytes);
    }
}

/// <summary>
/// A value the message repeats count times (records 1 … count): the row takes its first record, a period grid
/// each record.
/// </summary>
internal class CountedEntry : LoaderField
{
    private readonly int count;

    internal CountedEntry(string name, string property, int count) : base(name, property, FieldKind.Row, count > 0 ? 1 : 0)
    {
        this.count = count;
    }

    internal int GetCount()
    {
        return count;
    }
}

/// <summary>A counted value whose count may be left out (then read once).</summary>
internal sealed class OptionalCountEntry : CountedEntry
{
    internal OptionalCountEntry(string name, string property, int count) : base(name, property, count) { }
}

/// <summary>A counted value whose count the definition always gives.</summary>
internal sealed class FixedCountEntry : CountedEntry
{
    internal FixedCountEntry(string name, string property, int count) : base(name, property, count) { }
}

/// <summary>A counted text.</summary>
internal sealed class CountedValueEntry : CountedEntry
{
    internal CountedValueEntry(string name, string property, int count) : base(name, property, count) { }

    protected override Type ValueType => typeof(string);

    public override DbType GetDbType()
    {
        return DbType.String;
    }
}

/// <summary>
/// A counted value made of several properties of the message, kept as one text with the parts separated.
/// </summary>
internal class CompositeEntry : CountedEntry
{
    private readonly string[] parts;
    private readonly char separator;

    internal CompositeEntry(string name, string first, string second, string third, int count)
        : this(name, new[] { first, second, third }, ',', count)
    {
    }

    protected CompositeEntry(string name, string[] parts, char separator, int count) : base(name, parts[0], count)
    {
        this.parts = parts;
        this.separator = separator;
    }

    public override DbType GetDbType()
    {
        return DbType.String;
    }

    protected override object Read(IMessage message, int record)
    {
        return string.Join(separator.ToString(), parts.Select(part => message.GetProperty(part, record, typeof(int))));
    }

    protected override void Write(IMessage message, int record, object value)
    {
        string[] values = value.ToString().Split(separator);
        for (int i = 0; i < parts.Length && i < values.Length; i++)
        {
            message.SetProperty(parts[i], record, int.Parse(values[i], CultureInfo.InvariantCulture));
        }
    }
}

/// <summary>A counted range: its low and high properties, kept as "low-high".</summary>
internal class RangeEntry : CompositeEntry
{
    internal RangeEntry(string name, string low, string high, int count) : base(name, new[] { low, high }, '-', count) { }
}

/// <summary>A counted range given high property first.</summary>
internal sealed class AlternateRangeEntry : RangeEntry
{
    internal AlternateRangeEntry(string name, string high, string low, int count) : base(name, low, high, count) { }
}

internal sealed partial class CacheEntryReader
{
    /// <summary>
    /// The definitions of the configuration tables, embedded in SYTELOR.Utilities.
    /// </summary>
    private static readonly LazyWeakXPathDocument DocumentCache = new LazyWeakXPathDocument("SYTELOR.Utilities.Configuration.ConfigTables.xml");

    private readonly IHexBytesConverter owner;
    private readonly IAscii2BytesEncoder settings;
    private readonly ILoaderContext configuration;

    internal CacheEntryReader(IHexBytesConverter owner, IAscii2BytesEncoder settings, ILoaderContext configuration)
    {
        this.owner = owner;
        this.settings = settings;
        this.configuration = configuration;
    }

    /// <summary>
    /// Whether a definition node applies to the panel's firmware: its class (loadClass, "!" negates) must be
    /// defined and its variant (loadVariant: a least variant, or a list) must match, as 070's property parser
    /// filters its nodes.
    /// </summary>
    private static bool IsIncluded(ILoaderContext context, XPathNavigator node)
    {
        string data = node.GetAttribute("loadClass", string.Empty);
        if (data.Length != 0 && (data.StartsWith("!") ? context.IsClassDefined(data.Substring(1)) : !context.IsClassDefined(data)))
        {
            return false;
        }

        data = node.GetAttribute("loadVariant", string.Empty);
        if (data.Length != 0)
        {
            bool isNot = data.StartsWith("!");
            if (isNot)
            {
                data = data.Substring(1);
            }

            int variantId = context.GetVariant();
            int variant;
            bool loadVariant = int.TryParse(data, out variant) ? variantId >= variant : new IntegerIterator(data).Contains(variantId);
            if (isNot == loadVariant)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// One table of the definition: its requests, columns and records.
    /// </summary>
    private sealed partial class XmlCacheEntry
    {
        private readonly IHexBytesConverter owner;
        private readonly IAscii2BytesEncoder settings;
        private readonly ILoaderContext configuration;
        private readonly XPathNavigator node;

        internal XmlCacheEntry(IHexBytesConverter owner, IAscii2BytesEncoder settings, ILoaderContext configuration, XPathNavigator node)
        {
            this.owner = owner;
            this.settings = settings;
            this.configuration = configuration;
            this.node = node;
        }

        private string Text(string name)
        {
            XPathNavigator value = node.SelectSingleNode(name);
            return value == null ? null : value.Value;
        }

        public string GetPanelName() => Text("panelName");
        public string GetPanelDescription() => Text("panelDescription");
        public string GetFirmwareVersion() => Text("firmwareVersion");
        public string GetHardwareRevision() => Text("hardwareRevision");
        public string GetCurrentSlotColumn() => Text("currentSlotColumn");
        public string GetSerialPrefix() => Text("serialPrefix");
        public string GetRegion() => Text("region");
        public string GetLocation() => Text("location");
        public string GetTimeZone() => Text("timeZone");
        public string GetLanguage() => Text("language");
        public string GetBoardColumn() => Text("boardColumn");
        public string GetSlotColumn() => Text("slotColumn");
        public string GetContactPhone() => Text("contactPhone");
        public string GetInstallerId() => Text("installerId");
        public string GetSiteCode() => Text("siteCode");
        public string GetAccessCode() => Text("accessCode");
        public string GetLicenseKey() => Text("licenseKey");
        public string GetCategory() => Text("category");
        public bool IsEnabled() => Text("enabled") == "true";

        IEnumerable<KeyValuePair<string, string>> IPanelInfo.GetLabelPairs() => GetStringPairs();
        IEnumerable<KeyValuePair<string, string>> IPanelInfo.GetOptionPairs() => GetNamePairs();
        IEnumerable<KeyValuePair<int, int>> IPanelInfo.GetRangeMap() => GetRanges();
        IEnumerable<KeyValuePair<int, int>> IPanelInfo.GetCodeMap() => GetIntPairs();
        IEnumerable<int> IPanelInfo.GetAddresses() => GetCounts();
        IEnumerable<KeyValuePair<string, ColumnType>> IPanelInfo.GetColumnTypes() => GetTypedNames();
    }

    /// <summary>
    /// A grid of values a table's rows hold (PeriodGrid): its records and its columns.
    /// </summary>
    private sealed class PanelDefinitionEntry : IPanelDefinition
    {
        private readonly XmlCacheEntry entry;
        private readonly XPathNavigator node;

        internal PanelDefinitionEntry(ILoaderContext configuration, XPathNavigator node)
        {
            entry = new XmlCacheEntry(null, null, configuration, node);
            this.node = node;
        }

        public string GetName() => node.SelectSingleNode("name")?.Value;
        public string GetDescription() => node.SelectSingleNode("description")?.Value;
        public IEnumerable<KeyValuePair<int, int>> GetValueRanges() => entry.GetRanges();
        public IEnumerable<IFieldDescriptor> GetFieldList() => entry.GetFields();
    }
}

/// <summary>The message filter of model MBD2950: keeps the messages the firmware defines.</summary>
internal sealed class ModeHandler : IMessageFilter
{
    bool IMessageFilter.IsMatch(ILoaderContext context, IMessage message)
    {
        return context.IsClassDefined(message.Info.Id);
    }
}

/// <summary>The message filter of model VCI3000: keeps the messages whose values are all valid.</summary>
internal sealed class ProfileHandler : IMessageFilter
{
    bool IMessageFilter.IsMatch(ILoaderContext context, IMessage message)
    {
        return message.Valid;
    }
}

/// <summary>
/// The message filter of model Eriez VE1: the counterpart of AbortOutputThresholdRule (Tec22), keeping every message but an
/// abort-output one above the loader's signal index.
/// </summary>
internal struct ThresholdRule : IMessageFilter
{
    bool IMessageFilter.IsMatch(ILoaderContext context, IMessage message)
    {
        return !((IMessageFilter)default(AbortOutputThresholdRule)).IsMatch(context, message);
    }
}

internal sealed partial class CommandBuilder
{
    private sealed partial class LoaderState
    {
        /// <summary>
        /// Adds a record sequence's sessions: the extra steps its table names for this direction, then the
        /// download's (read the rows from the panel, write them to the database) or the upload's (read the rows
        /// from the database, put the panel offline, remove its rows the database lacks, send the rows, back
        /// online).
        /// </summary>
        internal void AddSessions(RecordSequence sequence)
        {
            foreach (ISessionFactory factory in owner.BuildCheckSteps(sequence.GetConfiguration(), loaderSource.ToString()))
            {
                steps.Add(factory.CreateSession(sequence));
            }
            steps.AddRange(loaderSource == ConfigSource.Download ? sequence.GetDownloadSessions() : sequence.GetUploadSessions());
        }
    }

    private sealed partial class ActionStep
    {
        internal sealed partial class ActionStepContext
        {
            /// <summary>The marker step: reports the progress reached before the table's sessions run.</summary>
            internal void ReportCompletion()
            {
                request.GetContext().ReportCompletion();
            }
        }
    }

    /// <summary>The numbers of each (first, last) pair, both included.</summary>
    private sealed class IntRangeEnumerator : IEnumerable<int>
    {
        internal IEnumerable<KeyValuePair<int, int>> ranges;

        internal IntRangeEnumerator(int state)
        {
        }

        public IEnumerator<int> GetEnumerator()
        {
            foreach (KeyValuePair<int, int> range in ranges)
            {
                for (int value = range.Key; value <= range.Value; value++)
                {
                    yield return value;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The extra steps a table names for a direction (its label pairs: the direction, then the step): a step
    /// name this loader has no step for is passed over.
    /// </summary>
    private sealed class SettingCommandEnumerator : IEnumerable<ISessionFactory>
    {
        internal IPanelInfo panel;
        internal string direction;

        internal SettingCommandEnumerator(int state)
        {
        }

        public IEnumerator<ISessionFactory> GetEnumerator()
        {
            foreach (KeyValuePair<string, string> pair in panel.GetLabelPairs())
            {
                if (!StringComparer.Ordinal.Equals(pair.Key, direction))
                {
                    continue;
                }
                switch (pair.Value)
                {
                    case nameof(ActionStep): yield return new ActionStep(); break;
                    case nameof(CountedStep): yield return new CountedStep(); break;
                    case nameof(DisplayCommand): yield return new DisplayCommand(); break;
                    case nameof(IteratedStep): yield return new IteratedStep(); break;
                    case nameof(RepeatedStep): yield return new RepeatedStep(); break;
                    case nameof(ResetCommand): yield return new ResetCommand(); break;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A period grid for each grid the table defines.</summary>
    private sealed class ChannelCommandEnumerator : IEnumerable<IPanelOperations>
    {
        internal CommandBuilder builder;
        internal IPanelInfo panel;
        internal int startRow;
        internal int slotCount;

        internal ChannelCommandEnumerator(int state)
        {
        }

        public IEnumerator<IPanelOperations> GetEnumerator()
        {
            foreach (IPanelDefinition definition in panel.GetDefinitions())
            {
                yield return new PeriodGrid(builder, definition, startRow, slotCount);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

internal sealed partial class RecordSequence
{
    internal IPanelInfo GetConfiguration()
    {
        return configuration;
    }

    /// <summary>
    /// The download: the rows are asked of the panel (each reply parsed into the row), then written to the
    /// database.
    /// </summary>
    internal IEnumerable<IPanelSession> GetDownloadSessions()
    {
        yield return new RangeCursor(this);
        yield return new ThreadedCounter(connection, 1 + EnumerateKeys().Count(), ProcessIfMissing);
    }

    /// <summary>
    /// The upload: the rows are read from the database; the panel is asked whether it is online and put
    /// offline if not (or told it stays online); the rows it holds and the database doesn't are removed, then
    /// the database's rows are sent.
    /// </summary>
    internal IEnumerable<IPanelSession> GetUploadSessions()
    {
        int keys = EnumerateKeys().Count();
        yield return new ThreadedCounter(connection, 1, step =>
        {
            ProcessSystemVariables();
            step();
        });
        yield return new RetryCounter(connection, 1, QueryOnlineState);
        yield return new RetryCounter(connection, 1, SendOnlineMessage);
        yield return new RetryCounter(connection, 1, SendOfflineMessage);
        yield return new RetryCounter(connection, keys + 1, RequestMissingRows);
        yield return new RetryCounter(connection, 2 * keys + 1, SendRows);
    }
}
