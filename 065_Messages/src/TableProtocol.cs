using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Ace;

// The message side of the table-protocol driver (TableProtocolDriver, TableProtocolDriver.cs), which no part
// holds: written from its callers (MessageObject, ArrayPropertyAccessor, KeyedNode, IndexTable, ItemTable,
// TableFieldDescriptor, ChainWalker, FieldDecoder, MessageDriverLoader), after the primary driver's MessageFactory,
// MessageAdapter and MessageInfoCollection. No driver file of this format is in the tree (tests write one).
//
// Driver file layout (numbers are the variable-length numbers ByteCursor reads; a position is a number of at
// least 16, the offset of a record; "0 or a position" marks an optional one; a slot is 3 bytes holding a number):
//   0..3   AC E2 54 50 (the format's mark: data the tree lacks, in its plainest form)   4..7 protocol type
//   8..11  file length    12..13 directory position    directory: [count] then a slot per section:
//   1 header   [identifier][version, zero-terminated][factory record: 0 or an element position]
//   2 labels   [count] then slots of the names' positions, sorted by their UTF-8 bytes; a name's position is
//              its label (the name index the other records use)
//   3 index    positions of the driver's property descriptors (TableFieldDescriptor), ended by 0
//   4 messages [count][slots of message headers, sorted by name][0 or key ranges][slots of headers, in key order]
// Message header: [name][key: 0 = none][0 or element][0 or condition][0 or item table (ItemTable)][flags: bit 0 =
//   empty]. Element: [kind (ValueKind)][0 or its kind's record][0 or the name of the message it is].
// Kind records: Number [largest value]; Record [count] then [name][element] pairs, sorted by name; Array and
// Alias [element][0 or the position of a count chain (ChainWalker entries, ended by 0)]; Keyed [count] then slots
// of choices [key][name][element][0 or condition]. A condition is 0 (always) or the name of a property of the
// factory's record that must be non-zero. A count is a number. Property entry (ItemTable): [name][handle].
// Value (TableFieldDescriptor's tables): [key][label]. On the wire a message is its key then its elements in order,
// numbers in the same variable-length form (an array's count first, a choice's key first).

internal sealed partial class TableProtocolDriver
{
    /// <summary>
    /// Claims an image that starts with AC E2 54 50; the score is the length stored in bytes 8..11.
    /// </summary>
    internal struct FallbackDriverFactory : MessageDriverBase.IDriverFactory
    {
        public int GetMatchScore(byte[] binary)
        {
            if (binary[0] != 0xAC || binary[1] != 0xE2 || binary[2] != 0x54 || binary[3] != 0x50)
                return -1;
            int length = (binary[8] << 24) | (binary[9] << 16) | (binary[10] << 8) | binary[11];
            return length < 16 ? -1 : length;
        }

        public IMessageDriver CreateDriver(byte[] binary)
        {
            return new TableProtocolDriver(binary);
        }
    }

    /// <summary>
    /// The element of the factory's own record, or 0 when the factory has none.
    /// </summary>
    internal int GetFactoryRecord()
    {
        ByteCursor section = GetSection(SectionKind.Header);
        section.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue));
        section.ReadString();
        // ReadString stops on the version's terminator, a zero byte: one number to skip.
        section.SkipVarint();
        return section.ReadCheckedInt(true);
    }
}

/// <summary>
/// Kinds of element layout.
/// </summary>
internal enum ValueKind
{
    Number = 1,
    Record = 2,
    Array = 3,
    Keyed = 4,
    Alias = 5
}

/// <summary>
/// What an element's Aggregate computes from an expression's bytes.
/// </summary>
internal enum AggregateKind
{
    Scalar,
    Indexed,
    IndexedValue,
    All,
    Any,
    Count,
    Min,
    Max,
    Sum,
    Key,
    NestedMin,
    NestedMax,
    NestedCount,
    NestedSum
}

/// <summary>
/// A message header: its name, key, element, condition, properties and flags.
/// </summary>
internal partial struct MessageHeader
{
    private readonly int name;
    private readonly ulong key;
    private readonly int element;
    private readonly int condition;
    private readonly int properties;
    private readonly int flags;

    internal MessageHeader(ByteCursor cursor)
    {
        name = cursor.ReadCheckedInt(false);
        key = Decimal.ToUInt64(cursor.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue)));
        element = cursor.ReadCheckedInt(true);
        condition = cursor.ReadCheckedInt(true);
        properties = cursor.ReadCheckedInt(true);
        flags = cursor.ReadInt32();
    }

    /// <summary>The message's name (label).</summary>
    internal int GetName() { return name; }

    /// <summary>The element of the message's layout; 0 for none.</summary>
    internal int GetElement() { return element; }

    /// <summary>The key a stored message starts with; 0 for none.</summary>
    internal ulong GetKey() { return key; }

    /// <summary>The condition under which the message is valid.</summary>
    internal int GetCondition() { return condition; }

    internal MessageFlags GetFlags() { return new MessageFlags(flags); }

    /// <summary>The item table of the message's properties; 0 for none.</summary>
    internal int GetProperties() { return properties; }
}

/// <summary>
/// A message header's flags.
/// </summary>
internal struct MessageFlags
{
    private readonly int flags;

    internal MessageFlags(int flags)
    {
        this.flags = flags;
    }

    /// <summary>Bit 0: the message is empty (may not be stored inside another).</summary>
    internal bool IsEmpty() { return (flags & 1) != 0; }
}

/// <summary>
/// An element: its kind, its kind's record and, for a record kind, the name of the message it is.
/// </summary>
internal struct ElementHeader
{
    private readonly ValueKind kind;
    private readonly int offset;
    private readonly int count;

    internal ElementHeader(ByteCursor cursor)
    {
        kind = (ValueKind)cursor.ReadInt32();
        offset = cursor.ReadCheckedInt(true);
        count = cursor.ReadCheckedInt(true);
    }

    internal ValueKind GetKind() { return kind; }

    internal int GetOffset() { return offset; }

    internal int GetCount() { return count; }

    /// <summary>The count stored at the position.</summary>
    internal static int ComputeCount(TableProtocolDriver driver, int position)
    {
        return driver.GetTableView(position).ReadInt32();
    }

    internal static int ComputeCount(DataSource source, int position)
    {
        return ComputeCount(source.GetDriver(), position);
    }
}

/// <summary>
/// The record of an array or alias: its item's (or target's) element and its count chain.
/// </summary>
internal struct ScalarElement
{
    private readonly int first;
    private readonly int chain;

    internal ScalarElement(ByteCursor cursor)
    {
        first = cursor.ReadCheckedInt(false);
        chain = cursor.ReadCheckedInt(true);
    }

    internal int GetFirstIndex() { return first; }

    /// <summary>The largest count of the chain: an array's capacity.</summary>
    internal int ResolveIndex(TableProtocolDriver driver)
    {
        return chain == 0 ? 0 : ChainWalker.MaxChainValue(driver, chain);
    }

    /// <summary>The count of the first chain entry whose condition the factory meets: an array's length.</summary>
    internal int ResolveIndex(DataSource source)
    {
        return chain == 0 ? 0 : new FieldDecoder(source.GetDriver().GetTableView(chain)).ReadField(source);
    }
}

/// <summary>
/// One choice of a keyed element: its key, name, element and condition.
/// </summary>
internal struct KeyLocator
{
    private readonly ulong key;
    private readonly int name;
    private readonly int typeId;
    private readonly int typeKey;

    internal KeyLocator(ByteCursor cursor)
    {
        key = Decimal.ToUInt64(cursor.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue)));
        name = cursor.ReadCheckedInt(false);
        typeId = cursor.ReadCheckedInt(false);
        typeKey = cursor.ReadCheckedInt(true);
    }

    internal ulong GetKey() { return key; }

    internal int GetName() { return name; }

    /// <summary>The choice's element.</summary>
    internal int GetTypeId() { return typeId; }

    /// <summary>The condition under which the choice is valid.</summary>
    internal int GetTypeKey() { return typeKey; }
}

/// <summary>
/// The record of a keyed element: its choices.
/// </summary>
internal struct TupleDecoder
{
    private readonly int count;
    private readonly int slots;

    internal TupleDecoder(ByteCursor cursor)
    {
        count = cursor.ReadInt32();
        slots = cursor.GetPosition();
    }

    /// <summary>The position of the choice with the key, or -1.</summary>
    internal int FindKeyIndex(TableProtocolDriver driver, ulong key)
    {
        for (int n = 0; n < count; n++) {
            int position = driver.GetTableView(slots).Offset(3, n).ReadCheckedInt(false);
            if (new KeyLocator(driver.GetTableView(position)).GetKey() == key)
                return position;
        }
        return -1;
    }

    internal FieldIndex GetFieldIndex(TableProtocolDriver driver)
    {
        return new FieldIndex(count, slots);
    }
}

/// <summary>
/// The choices of a keyed element by name.
/// </summary>
internal struct FieldIndex
{
    private readonly int count;
    private readonly int slots;

    internal FieldIndex(int count, int slots)
    {
        this.count = count;
        this.slots = slots;
    }

    /// <summary>The key of the choice named, if there is one.</summary>
    internal bool TryGetValueAt(TableProtocolDriver driver, int name, out ulong key)
    {
        for (int n = 0; n < count; n++) {
            KeyLocator locator = new KeyLocator(driver.GetTableView(driver.GetTableView(slots).Offset(3, n).ReadCheckedInt(false)));
            if (locator.GetName() == name) {
                key = locator.GetKey();
                return true;
            }
        }
        key = 0;
        return false;
    }
}

/// <summary>
/// A key and its label, an entry of TableFieldDescriptor's tables.
/// </summary>
internal struct ValueReader
{
    private readonly ulong key;
    private readonly int label;

    internal ValueReader(ByteCursor cursor)
    {
        key = Decimal.ToUInt64(cursor.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue)));
        label = cursor.ReadCheckedInt(false);
    }

    /// <summary>The key.</summary>
    internal ulong GetKey() { return key; }

    /// <summary>The label's position.</summary>
    internal int GetLabel() { return label; }
}

/// <summary>
/// A property of a message (ItemTable): its name and handle.
/// </summary>
internal struct PropertyEntry
{
    private readonly int name;
    private readonly ulong handle;

    internal PropertyEntry(ByteCursor cursor)
    {
        name = cursor.ReadCheckedInt(false);
        handle = Decimal.ToUInt64(cursor.ReadBoundedNumber(Decimal.Zero, new Decimal(UInt64.MaxValue)));
    }

    internal int GetNameIndex() { return name; }

    internal ulong GetHandle() { return handle; }

    internal IPropertyInfo CreateInfo(TableProtocolDriver driver)
    {
        return new NamedPropertyInfo(driver.GetTableView(name).ReadString(), new AttributeMap().WithCode(handle.ToString(CultureInfo.InvariantCulture)));
    }
}

/// <summary>
/// The driver's messages by name, in name order.
/// </summary>
internal sealed class TableMessageInfoCollection : IMessageInfoCollection
{
    private readonly TableProtocolDriver driver;

    internal TableMessageInfoCollection(TableProtocolDriver driver)
    {
        this.driver = driver;
    }

    public IMessageInfo this[string messageName] {
        get {
            if (messageName == null)
                throw new ArgumentNullException(StringTable.we(126761415), ErrorMessages2.xc());
            int header = IndexTable.FindIndex(driver, driver.FindStringIndex(messageName));
            if (header < 0)
                throw new ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.we(126761418));
            return new MessageInfoView(driver, header);
        }
    }

    public IEnumerator<IMessageInfo> GetEnumerator()
    {
        IEnumerator<ByteCursor> headers = IndexTable.EnumerateEntries(driver);
        while (headers.MoveNext())
            yield return new MessageInfoView(driver, headers.Current.GetPosition());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// One message of the driver: its name, key and properties.
/// </summary>
internal sealed class MessageInfoView : IMessageInfo
{
    private readonly TableProtocolDriver driver;
    private readonly MessageHeader header;

    internal MessageInfoView(TableProtocolDriver driver, int headerIndex)
    {
        this.driver = driver;
        header = new MessageHeader(driver.GetTableView(headerIndex));
    }

    public string Id {
        get { return driver.GetTableView(header.GetName()).ReadString(); }
    }

    public IAttributeCollection Attributes {
        get { return new AttributeMap().WithCode(header.GetKey().ToString(CultureInfo.InvariantCulture)); }
    }

    public IPropertyInfoCollection Properties {
        get { return header.GetProperties() == 0 ? (IPropertyInfoCollection)new EmptyPropertyCollection() : new TablePropertyInfoCollection(driver, header.GetProperties()); }
    }
}

/// <summary>
/// The message factory of a table-protocol driver, with the factory's own record (when the driver has one),
/// whose properties the conditions of messages, choices and counts test.
/// </summary>
internal sealed class DataSource : IMessageFactory
{
    private readonly TableProtocolDriver driver;
    private readonly ElementAccessor body;
    private System.Text.Encoding encoding = System.Text.Encoding.Default;

    internal DataSource(TableProtocolDriver driver)
    {
        this.driver = driver;
        int record = driver.GetFactoryRecord();
        if (record != 0)
            body = ElementAccessor.Create(this, record);
    }

    public System.Text.Encoding Encoding {
        get { return encoding; }
        set {
            if (value == null)
                throw new ArgumentNullException(StringTable.Get(126761676), ErrorMessages2.NullEncoding());
            encoding = value;
        }
    }

    public IMessageDriver Driver {
        get { return driver; }
    }

    internal TableProtocolDriver GetDriver()
    {
        return driver;
    }

    /// <summary>
    /// A condition: 0 always holds; otherwise the factory's property of that name must be non-zero.
    /// </summary>
    internal bool Matches(int condition)
    {
        if (condition == 0)
            return true;
        if (body == null || !body.IsFirst(condition))
            return false;
        object value = body.GetElement(condition, 0);
        return value != null && Convert.ToDecimal(value, CultureInfo.InvariantCulture) != Decimal.Zero;
    }

    public IMessage CreateMessage(string id)
    {
        if (id == null)
            throw new ArgumentNullException(StringTable.Get(126761687), ErrorMessages2.NullName());
        int header = IndexTable.FindIndex(driver, driver.FindStringIndex(id));
        if (header < 0)
            throw new ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.Get(126761690));
        return new MessageObject(this, header);
    }

    public IMessage LoadMessage(Stream inputStream)
    {
        return new MessageObject(this, FrameIO.ReadFrame(inputStream, driver.ProtocolType));
    }

    public void StoreMessage(Stream outputStream, IMessage message)
    {
        if (outputStream == null)
            throw new ArgumentNullException(StringTable.Get(126761311), ErrorMessages2.NullStream());
        if (message == null)
            throw new ArgumentNullException(StringTable.Get(126761314), ErrorMessages2.NullMessage());
        MessageObject stored = message as MessageObject;
        if (stored == null)
            throw new ArgumentException(ErrorMessages2.MessageTypeMismatch(), StringTable.Get(126761333));
        if (stored.GetFactory() != this)
            throw new ArgumentException(ErrorMessages2.WrongFactory(), StringTable.Get(126761336));
        // Null: the message has no key, or a value can't be stored.
        byte[] data = stored.ToBytes();
        if (data == null)
            throw new ArgumentException(ErrorMessages2.NoMetaData(), StringTable.Get(126761219));
        FrameIO.WriteFrame(outputStream, driver.ProtocolType, data);
    }

    public object GetProperty(string id, int index, object aux)
    {
        return ((IMessage)GetBody()).GetProperty(id, index, aux);
    }

    public void SetProperty(string id, int index, object value)
    {
        ((IMessage)GetBody()).SetProperty(id, index, value);
    }

    /// <summary>
    /// The factory's record as a message of no type; without a record the factory has no properties.
    /// </summary>
    private MessageObject GetBody()
    {
        if (body == null)
            throw new NotSupportedException(ErrorMessages2.PropertiesNotSupported());
        return new MessageObject(this, 0, body);
    }
}

/// <summary>
/// The values of an element of a message, addressed by property name (label; 0 is the element itself) and
/// index. Create builds the accessor of an element's kind; the wire form is read by Load and written by Save.
/// </summary>
internal abstract class ElementAccessor
{
    private readonly DataSource source;
    private readonly int position;

    protected ElementAccessor(DataSource source, int position)
    {
        this.source = source;
        this.position = position;
    }

    internal DataSource GetSource()
    {
        return source;
    }

    /// <summary>The element's kind record.</summary>
    internal ByteCursor GetCursor()
    {
        return source.GetDriver().GetTableView(position);
    }

    /// <summary>Sets the default values.</summary>
    internal abstract void Initialize();

    internal abstract void Load(Stream strm);

    internal abstract void Save(Stream strm);

    /// <summary>Whether the name is a property here.</summary>
    internal abstract bool IsFirst(int offset);

    internal abstract bool IsIndexInRange(int offset, int idx);

    /// <summary>Whether the property takes the type (a Type, or an accessor of the same layout).</summary>
    internal abstract bool MatchElement(int offset, object val);

    internal abstract object GetElement(int offset, int idx);

    internal abstract void SetElement(int offset, int idx, object val);

    /// <summary>Converts a value read to the type asked for.</summary>
    internal abstract bool TryGetElement(int offset, object val, ref object waits);

    /// <summary>Converts a value to be set to the property's own form.</summary>
    internal abstract bool TryGetElementValue(int offset, ref object waits);

    /// <summary>The element of the property.</summary>
    internal abstract int ResolveOffset(int offset);

    internal abstract bool ValidateAll();

    internal abstract bool IsElementValid(int offset, int idx);

    internal abstract decimal Aggregate(AggregateKind agg, ByteCursor buf);

    /// <summary>The property's first value as a whole number (0 when it has none).</summary>
    internal long GetValue(int offset)
    {
        object value = GetElement(offset, 0);
        return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }

    /// <summary>The number of the property's values.</summary>
    internal int GetCount(int offset)
    {
        int count = 0;
        while (IsIndexInRange(offset, count))
            count++;
        return count;
    }

    /// <summary>The accessor of the element, with its default values.</summary>
    internal static ElementAccessor Create(DataSource source, int element)
    {
        ElementAccessor accessor = New(source, element);
        accessor.Initialize();
        return accessor;
    }

    /// <summary>The accessor of the element, read from the stream.</summary>
    internal static ElementAccessor Create(DataSource source, int element, Stream strm)
    {
        ElementAccessor accessor = New(source, element);
        accessor.Load(strm);
        return accessor;
    }

    private static ElementAccessor New(DataSource source, int element)
    {
        ElementHeader header = new ElementHeader(source.GetDriver().GetTableView(element));
        switch (header.GetKind()) {
        case ValueKind.Number:
            return new NumberAccessor(source, header.GetOffset());
        case ValueKind.Record:
            return new RecordAccessor(source, header.GetOffset());
        case ValueKind.Array:
            return new ArrayPropertyAccessor(source, header.GetOffset());
        case ValueKind.Keyed:
            return new KeyedNode(source, header.GetOffset());
        case ValueKind.Alias:
            return New(source, new ScalarElement(source.GetDriver().GetTableView(header.GetOffset())).GetFirstIndex());
        default:
            throw new InternalErrorException(12780800);
        }
    }

    internal static ulong ReadKey(Stream strm)
    {
        return Decimal.ToUInt64(ReadNumber(strm, Decimal.Zero, new Decimal(UInt64.MaxValue)));
    }

    internal static void WriteKey(Stream strm, ulong key)
    {
        WriteNumber(strm, key);
    }

    /// <summary>
    /// Reads a number in ByteCursor's form: the first byte holds 6 value bits, bit 6 as sign and bit 7 as
    /// continuation, later bytes 7 value bits each.
    /// </summary>
    internal static decimal ReadNumber(Stream strm, decimal min, decimal max)
    {
        int next = strm.ReadByte();
        if (next < 0)
            throw new InternalErrorException(12846338);
        decimal num = (next & 64) != 0 ? -64M : 0M;
        num += next & 63;
        while ((next & 128) != 0) {
            next = strm.ReadByte();
            if (next < 0)
                throw new InternalErrorException(12846340);
            num = num * 128 + (next & 127);
        }
        if (num < min || num > max)
            throw new InternalErrorException(12846342);
        return num;
    }

    internal static void WriteNumber(Stream strm, decimal value)
    {
        var groups = new Stack<byte>();
        decimal rest = value;
        // Seven-bit groups from the lowest, until what is left fits the first byte's six bits and sign.
        while (rest < -64M || rest > 63M) {
            decimal low = rest - Decimal.Floor(rest / 128) * 128;
            groups.Push((byte)low);
            rest = Decimal.Floor(rest / 128);
        }
        byte first = rest < 0 ? (byte)(64 | (int)(rest + 64)) : (byte)rest;
        strm.WriteByte(groups.Count > 0 ? (byte)(first | 128) : first);
        while (groups.Count > 0) {
            byte group = groups.Pop();
            strm.WriteByte(groups.Count > 0 ? (byte)(group | 128) : group);
        }
    }
}

/// <summary>
/// A whole number from 0 to the largest value its record gives.
/// </summary>
internal sealed class NumberAccessor : ElementAccessor
{
    private readonly decimal max;
    private long value;

    internal NumberAccessor(DataSource source, int position)
        : base(source, position)
    {
        max = GetCursor().ReadBoundedNumber(Decimal.Zero, new Decimal(Int64.MaxValue));
    }

    internal override void Initialize()
    {
        value = 0;
    }

    internal override void Load(Stream strm)
    {
        value = Decimal.ToInt64(ReadNumber(strm, Decimal.Zero, max));
    }

    internal override void Save(Stream strm)
    {
        WriteNumber(strm, value);
    }

    internal override bool IsFirst(int offset)
    {
        return offset == 0;
    }

    internal override bool IsIndexInRange(int offset, int idx)
    {
        return offset == 0 && idx == 0;
    }

    internal override bool MatchElement(int offset, object val)
    {
        Type type = val as Type;
        return offset == 0 && (val == null || (type != null && IsNumeric(type)));
    }

    internal override object GetElement(int offset, int idx)
    {
        return value;
    }

    internal override void SetElement(int offset, int idx, object val)
    {
        value = (long)val;
    }

    internal override bool TryGetElement(int offset, object val, ref object waits)
    {
        Type type = val as Type;
        if (type == null)
            return val == null;
        try {
            waits = Convert.ChangeType(waits, type, CultureInfo.InvariantCulture);
            return true;
        } catch (OverflowException) {
            return false;
        }
    }

    internal override bool TryGetElementValue(int offset, ref object waits)
    {
        if (waits == null || !IsNumeric(waits.GetType()))
            return false;
        decimal number = Convert.ToDecimal(waits, CultureInfo.InvariantCulture);
        if (number < 0 || number > max || number != Decimal.Floor(number))
            return false;
        waits = Decimal.ToInt64(number);
        return true;
    }

    internal override int ResolveOffset(int offset)
    {
        // A number holds no element.
        throw new InternalErrorException(12780804);
    }

    internal override bool ValidateAll()
    {
        return value >= 0 && value <= max;
    }

    internal override bool IsElementValid(int offset, int idx)
    {
        return ValidateAll();
    }

    internal override decimal Aggregate(AggregateKind agg, ByteCursor buf)
    {
        switch (agg) {
        case AggregateKind.Scalar:
        case AggregateKind.Key:
            return value;
        default:
            throw new InternalErrorException(12784384);
        }
    }

    private static bool IsNumeric(Type type)
    {
        switch (Type.GetTypeCode(type)) {
        case TypeCode.Byte:
        case TypeCode.SByte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Decimal:
            return true;
        default:
            return false;
        }
    }
}

/// <summary>
/// Named fields, each an element of its own, read and written in their record's order. Name 0 is the
/// record itself (a copy, or another record of the same layout to copy in).
/// </summary>
internal sealed class RecordAccessor : ElementAccessor
{
    private readonly int[] names;
    private readonly int[] layouts;
    private readonly ElementAccessor[] fields;

    internal RecordAccessor(DataSource source, int position)
        : base(source, position)
    {
        ByteCursor cursor = GetCursor();
        int count = cursor.ReadInt32();
        names = new int[count];
        layouts = new int[count];
        fields = new ElementAccessor[count];
        for (int n = 0; n < count; n++) {
            names[n] = cursor.ReadCheckedInt(false);
            layouts[n] = cursor.ReadCheckedInt(false);
        }
    }

    internal override void Initialize()
    {
        for (int n = 0; n < fields.Length; n++)
            fields[n] = Create(GetSource(), layouts[n]);
    }

    internal override void Load(Stream strm)
    {
        for (int n = 0; n < fields.Length; n++)
            fields[n] = Create(GetSource(), layouts[n], strm);
    }

    internal override void Save(Stream strm)
    {
        foreach (ElementAccessor field in fields)
            field.Save(strm);
    }

    internal override bool IsFirst(int offset)
    {
        return offset == 0 || Array.BinarySearch(names, offset) >= 0;
    }

    internal override bool IsIndexInRange(int offset, int idx)
    {
        return offset == 0 ? idx == 0 : Field(offset).IsIndexInRange(0, idx);
    }

    internal override bool MatchElement(int offset, object val)
    {
        if (offset != 0)
            return Field(offset).MatchElement(0, val);
        if (val == null || (val as Type) == typeof(IMessage))
            return true;
        RecordAccessor other = val as RecordAccessor;
        return other != null && other.GetSource().GetDriver() == GetSource().GetDriver() && other.GetCursor().GetPosition() == GetCursor().GetPosition();
    }

    internal override object GetElement(int offset, int idx)
    {
        if (offset != 0)
            return Field(offset).GetElement(0, idx);
        // A copy, through the wire form, so changes to it do not reach this record.
        RecordAccessor copy = new RecordAccessor(GetSource(), GetCursor().GetPosition());
        copy.Load(ToStream(this));
        return copy;
    }

    internal override void SetElement(int offset, int idx, object val)
    {
        if (offset != 0) {
            Field(offset).SetElement(0, idx, val);
            return;
        }
        if (val != this)
            Load(ToStream((RecordAccessor)val));
    }

    internal override bool TryGetElement(int offset, object val, ref object waits)
    {
        return offset != 0 && Field(offset).TryGetElement(0, val, ref waits);
    }

    internal override bool TryGetElementValue(int offset, ref object waits)
    {
        return offset != 0 && Field(offset).TryGetElementValue(0, ref waits);
    }

    internal override int ResolveOffset(int offset)
    {
        return layouts[Index(offset)];
    }

    internal override bool ValidateAll()
    {
        foreach (ElementAccessor field in fields)
            if (!field.ValidateAll())
                return false;
        return true;
    }

    internal override bool IsElementValid(int offset, int idx)
    {
        return offset == 0 ? ValidateAll() : Field(offset).IsElementValid(0, idx);
    }

    /// <summary>
    /// The expression names a field, which computes the rest.
    /// </summary>
    internal override decimal Aggregate(AggregateKind agg, ByteCursor buf)
    {
        return Field(buf.ReadCheckedInt(false)).Aggregate(agg, buf);
    }

    private int Index(int name)
    {
        int index = Array.BinarySearch(names, name);
        if (index < 0)
            throw new InternalErrorException(12780801);
        return index;
    }

    private ElementAccessor Field(int name)
    {
        return fields[Index(name)];
    }

    private static Stream ToStream(ElementAccessor accessor)
    {
        MemoryStream stream = new MemoryStream();
        accessor.Save(stream);
        stream.Position = 0;
        return stream;
    }
}
