using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Ace;

// Core types of the message driver that no file of this part declares, written from their callers
// (MetadataReader, MessageFactory, ByteFixups, the codecs and the property/message collections).
//
// Driver file layout read by MetadataReader (numbers big-endian; from byte 16 on, numbers and
// offsets are 3 bytes):
//   0..3   AC E2 4D 44 (PrimaryDriverFactory)   4..7  protocol type   8..11 file length
//   12..15 format flag (0)    16 version record [min][max][identifier]    19 name table
//   22 key table    25 header table    28 the largest data tag a packed request may make (the Label
//   attribute, AtsTag.ATTR_MAX_DATA_TAG_SIZE of 063's header-tag builder)
// A table is a count followed by its entries. Name table: offsets of the zero-terminated names,
// sorted by their UTF-8 bytes; a name's offset is its label. Key table: offsets of the type records,
// sorted by their first number (the message's label; 0 = the factory's own record). Header table:
// [code][type record] pairs sorted by code, the code being a stored message's first byte.
// Type record (SectionHeader): [label][flags][range][template][property list][stride][padding].
// Template: [1][0][0][0][length][initial bytes]. Property list: [count] then [label][entry] pairs
// sorted by label. Entry (FixupReference): [codec record][layout][flags, bit 0 = logical].
// Codec record: [TypeTag][codec fields...]. Layout: FixupRecord runs [bit 23 flag, byte offset
// << 8, byte length] ending with 0. (stubs/AcePanel's DriverImage writes such files.)

namespace Ace
{
    /// <summary>
    /// Raised when the driver data breaks its own layout rules; the code tells which rule.
    /// </summary>
    [Serializable]
    internal sealed class InternalErrorException : Exception
    {
        internal InternalErrorException(int code)
            : base("#" + code.ToString(CultureInfo.InvariantCulture))
        {
            Code = code;
        }

        internal InternalErrorException(int code, Exception inner)
            : base("#" + code.ToString(CultureInfo.InvariantCulture), inner)
        {
            Code = code;
        }

        internal int Code { get; private set; }
    }
}

/// <summary>
/// Reading view over the driver image: 3-byte numbers and offsets, 8-byte longs, zero-terminated
/// UTF-8 strings and count-prefixed byte blocks.
/// </summary>
internal sealed class BufferReader
{
    private readonly byte[] data;
    private int position;

    internal BufferReader(byte[] data, int offset)
    {
        if (offset < 0 || offset >= data.Length)
            throw new InternalErrorException(9569796);
        this.data = data;
        position = offset;
    }

    internal int GetPosition()
    {
        return position;
    }

    internal BufferReader Clone()
    {
        return new BufferReader(data, position);
    }

    internal BufferReader Copy() { return Clone(); }
    internal BufferReader GetContext() { return Clone(); }
    internal BufferReader GetBlock() { return Clone(); }
    internal BufferReader GetValueBits() { return Clone(); }

    /// <summary>
    /// Reads a 3-byte number.
    /// </summary>
    internal int ReadUInt24()
    {
        if (position + 3 > data.Length)
            throw new InternalErrorException(9569797);
        int value = (data[position] << 16) | (data[position + 1] << 8) | data[position + 2];
        position += 3;
        return value;
    }

    /// <summary>
    /// The current offset: a table's entries follow its count here, and a name record's label is
    /// where its text starts.
    /// </summary>
    internal int GetCurrentOffset() { return position; }
    internal int ReadInt32() { return ReadUInt24(); }

    /// <summary>
    /// Reads a 3-byte record offset; FF FF FF is -1 (none).
    /// </summary>
    internal int ReadIndex()
    {
        int value = ReadUInt24();
        return value == 0xFFFFFF ? -1 : value;
    }

    /// <summary>
    /// Compares the zero-terminated string here with <paramref name="name"/> byte by byte:
    /// negative when the stored one sorts first.
    /// </summary>
    internal int CompareString(string name)
    {
        byte[] other = Encoding.UTF8.GetBytes(name);
        int index = 0;
        for (;;) {
            int stored = position + index < data.Length ? data[position + index] : 0;
            int wanted = index < other.Length ? other[index] : 0;
            if (stored != wanted)
                return stored - wanted;
            if (stored == 0)
                return 0;
            index++;
        }
    }

    /// <summary>
    /// Reads an offset and returns a view at it.
    /// </summary>
    internal BufferReader ReadReference()
    {
        return new BufferReader(data, ReadUInt24());
    }

    internal long ReadBigEndianInt64()
    {
        if (position + 8 > data.Length)
            throw new InternalErrorException(9569798);
        long value = 0;
        for (int i = 0; i < 8; i++)
            value = (value << 8) | data[position++];
        return value;
    }

    internal long ReadInt64() { return ReadBigEndianInt64(); }
    internal long ToInt64() { return Clone().ReadBigEndianInt64(); }

    internal string ReadZeroTerminatedString()
    {
        int start = position;
        while (position < data.Length && data[position] != 0)
            position++;
        if (position >= data.Length)
            throw new InternalErrorException(9569799);
        string text = Encoding.UTF8.GetString(data, start, position - start);
        position++;
        return text;
    }

    internal byte[] ReadLengthPrefixedBytes()
    {
        int length = ReadUInt24();
        if (position + length > data.Length)
            throw new InternalErrorException(9569800);
        byte[] block = new byte[length];
        Buffer.BlockCopy(data, position, block, 0, length);
        position += length;
        return block;
    }

    internal ByteBlock ReadBlock()
    {
        return new ByteBlock(ReadLengthPrefixedBytes());
    }
}

/// <summary>
/// A count-prefixed block read from the driver image.
/// </summary>
internal struct ByteBlock
{
    private readonly byte[] bytes;

    internal ByteBlock(byte[] bytes)
    {
        this.bytes = bytes;
    }

    internal byte[] ToArray()
    {
        return (byte[])bytes.Clone();
    }
}

/// <summary>
/// The kind of value a codec record holds; the number is the record's leading tag.
/// </summary>
internal enum TypeTag
{
    Interval = 1,
    Modular = 2,
    TinyInt = 3,
    HexString = 4,
    NullableHexString = 5,
    Long = 6,
    Float = 7,
    Double = 8,
    Framed = 9,
    FramedExtended = 10,
    Date = 11,
    ByteArray = 12,
    NullableByteArray = 13,
    Guid = 14,
    Decimal = 15,
    DateTime = 16,
    PackedDate = 17,
    Object = 18,
    Unsigned = 19,
    Time = 20,
    Currency = 21
}

/// <summary>
/// Version record of the driver image: lowest and highest panel version and the identifier.
/// </summary>
internal struct FileVersionRecord
{
    internal readonly int minVersion;
    internal readonly int maxVersion;
    internal readonly int identifier;

    internal FileVersionRecord(BufferReader reader)
    {
        minVersion = reader.ReadUInt24();
        maxVersion = reader.ReadUInt24();
        identifier = reader.ReadUInt24();
    }
}

/// <summary>
/// Range kind stored in a type record.
/// </summary>
internal struct FieldDescriptor
{
    private readonly int value;

    private FieldDescriptor(int value)
    {
        this.value = value;
    }

    internal static FieldDescriptor FromValue(int value)
    {
        return new FieldDescriptor(value);
    }
}

/// <summary>
/// One property entry: its codec record, its layout record and its flags; bit 0 marks
/// a logical property that has no bytes of its own.
/// </summary>
internal sealed class FixupReference
{
    internal readonly int CodecRecord;
    internal readonly int LayoutRecord;
    internal readonly int TypeIndex;
    internal readonly int RecordIndex;
    private readonly int flags;

    internal FixupReference(BufferReader reader)
    {
        TypeIndex = CodecRecord = reader.ReadUInt24();
        RecordIndex = LayoutRecord = reader.ReadUInt24();
        flags = reader.ReadUInt24();
    }

    internal bool IsLogical()
    {
        return (flags & 1) != 0;
    }
}

/// <summary>
/// One run of a property layout packed in 3 bytes: bit 23 flag, bits 8..22 byte offset, bits 0..7
/// byte length.
/// </summary>
internal struct FixupRecord
{
    private readonly int value;

    internal FixupRecord(int value)
    {
        this.value = value;
    }

    internal bool IsValid()
    {
        return (value & ~0xFFFFFF) == 0;
    }

    internal bool oz()
    {
        return (value & 0x800000) != 0;
    }

    internal int GetOffset()
    {
        return (value >> 8) & 0x7FFF;
    }

    internal int GetLength()
    {
        return value & 0xFF;
    }
}

/// <summary>
/// Attribute set of a driver, message or property; each With* call sets one attribute and returns
/// the map.
/// </summary>
internal sealed class AttributeMap : IAttributeCollection
{
    private readonly Dictionary<string, string> values = new Dictionary<string, string>();

    public string this[string attribute] {
        get {
            string value;
            return attribute != null && values.TryGetValue(attribute, out value) ? value : null;
        }
    }

    public IEnumerator<string> GetEnumerator()
    {
        return values.Keys.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    private AttributeMap With(string name, string value)
    {
        values[name] = value;
        return this;
    }

    internal AttributeMap WithSummary(string value) { return With("Summary", value); }
    internal AttributeMap WithDetail(string value) { return With("Detail", value); }
    internal AttributeMap WithCode(string value) { return With("Code", value); }
    internal AttributeMap WithLabel(string value) { return With("Label", value); }
    internal AttributeMap WithLabel(int value) { return With("Label", value.ToString(CultureInfo.InvariantCulture)); }
    internal AttributeMap WithCount(string value) { return With("Count", value); }
    internal AttributeMap WithFlag(string value) { return With("Flag", value); }
    internal AttributeMap WithTitle(string value) { return With("Title", value); }
    internal AttributeMap WithNote(string value) { return With("Note", value); }
    internal AttributeMap WithHeader(string value) { return With("Header", value); }
    internal AttributeMap WithFooter(string value) { return With("Footer", value); }
}

/// <summary>
/// Digit alphabet of a hex-string codec: kind 0 is 0-9A-F, kind 1 is 0-9 only; a missing digit is
/// char 0.
/// </summary>
internal sealed class HexDigits
{
    private readonly string alphabet;

    private HexDigits(string alphabet)
    {
        this.alphabet = alphabet;
    }

    internal static HexDigits FromKind(int kind)
    {
        switch (kind) {
        case 0:
            return new HexDigits("0123456789ABCDEF");
        case 1:
            return new HexDigits("0123456789");
        default:
            throw new InternalErrorException(9570827);
        }
    }

    internal static HexDigits Create(int bits)
    {
        if (bits != 4)
            throw new InternalErrorException(9570828);
        return FromKind(0);
    }

    internal string GetAlphabet()
    {
        return alphabet;
    }

    internal char GetDigit(int digit)
    {
        return digit >= 0 && digit < alphabet.Length ? alphabet[digit] : '\0';
    }

    internal int IndexOfDigit(char c)
    {
        return alphabet.IndexOf(char.ToUpperInvariant(c));
    }

    internal char FromHexTable(int digit) { return GetDigit(digit); }
    internal int ToHexTable(char c) { return IndexOfDigit(c); }
}

/// <summary>
/// Base of the value codecs. A codec reads and writes one property of a packet through the
/// property's layout record; the index selects the repeat, one layout length further on.
/// </summary>
internal abstract class CodecBase
{
    protected readonly MetadataReader PropertyRegistry;
    protected readonly EncodedPacket Packet;

    protected CodecBase(MetadataReader metadata, EncodedPacket packet)
    {
        PropertyRegistry = metadata;
        Packet = packet;
    }

    internal abstract void Describe(AttributeMap attributes, BufferReader layout);

    internal abstract PropertyStatus GetStatus(BufferReader layout, int index);

    internal abstract object GetValue(BufferReader layout, int index, object type);

    internal abstract void SetPropertyValue(BufferReader layout, int index, object value);

    /// <summary>
    /// Bytes the stored form of the value takes at <paramref name="offset"/>.
    /// </summary>
    internal virtual int GetEncodedLength(byte[] buffer, int offset, int count)
    {
        return count;
    }

    /// <summary>
    /// Size of the layout in bytes, -1 when it has no run.
    /// </summary>
    protected int GetByteSize(BufferReader layout)
    {
        int size = EncodedPacket.MeasureSize(layout, null);
        return size == 0 ? -1 : size;
    }

    protected int GetLayoutSize(BufferReader layout) { return GetByteSize(layout); }
    protected int GetBlockSize(BufferReader layout) { return GetByteSize(layout); }

    /// <summary>
    /// Size of the layout in bits, -1 when it has no run.
    /// </summary>
    protected int GetBitCount(BufferReader layout)
    {
        int size = GetByteSize(layout);
        return size == -1 ? -1 : size * 8;
    }

    protected int GetBitLength(BufferReader layout) { return GetBitCount(layout); }

    protected byte[] ReadBytes(BufferReader layout, int index)
    {
        return Packet.ReadBytes(layout, index);
    }

    protected byte[] ReadFirstBytes(BufferReader layout) { return ReadBytes(layout, 0); }
    protected byte[] ReadBlock(BufferReader layout, int index) { return ReadBytes(layout, index); }

    protected void WriteBytes(BufferReader layout, int index, byte[] bytes)
    {
        Packet.WriteBytes(layout, index, bytes);
    }

    protected void WriteBlock(BufferReader layout, int index, byte[] bytes) { WriteBytes(layout, index, bytes); }

    protected MessageFactory GetFactory()
    {
        return Packet.GetFactory();
    }

    /// <summary>
    /// The layout's bytes as one big-endian unsigned number.
    /// </summary>
    protected long ReadRaw(BufferReader layout, int index)
    {
        byte[] bytes = ReadBytes(layout, index);
        long value = 0;
        for (int i = 0; i < bytes.Length; i++)
            value = (value << 8) | bytes[i];
        return value;
    }

    protected long ReadInt64(BufferReader layout, int index) { return ReadRaw(layout, index); }
    protected long ReadValue(BufferReader layout, int index) { return ReadRaw(layout, index); }
    protected long GetLongValue(BufferReader layout, int index) { return ReadRaw(layout, index); }

    protected void WriteRaw(BufferReader layout, int index, long value)
    {
        int size = GetByteSize(layout.Clone());
        if (size == -1)
            throw new InternalErrorException(13042240);
        byte[] bytes = new byte[size];
        for (int i = size - 1; i >= 0; i--) {
            bytes[i] = (byte)value;
            value >>= 8;
        }
        WriteBytes(layout, index, bytes);
    }

    protected void WriteValue(BufferReader layout, int index, long value) { WriteRaw(layout, index, value); }
}

/// <summary>
/// Base of the byte-block codecs: a value is a byte array, or text in the factory's encoding.
/// </summary>
internal abstract class BlockRecordBase : CodecBase
{
    protected BlockRecordBase(MetadataReader metadata, EncodedPacket packet, BufferReader record)
        : base(metadata, packet)
    {
    }

    internal void WritePrefixed(AttributeMap attributes, int minimum, int maximum)
    {
        attributes.WithHeader(minimum.ToString(CultureInfo.InvariantCulture) + ":" + maximum.ToString(CultureInfo.InvariantCulture));
    }

    protected internal virtual void WritePrefixed(BufferReader layout, int index, byte[] value)
    {
        WriteBlock(layout, index, value);
    }

    internal override void SetPropertyValue(BufferReader layout, int index, object value)
    {
        if (value == null)
            value = new byte[0];
        string text = value as string;
        if (text != null)
            value = GetFactory().Encoding.GetBytes(text);
        byte[] bytes = value as byte[];
        if (bytes == null)
            throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), "value");
        WritePrefixed(layout, index, bytes);
    }

    protected PropertyStatus Status(byte[] payload)
    {
        return payload.Length == 0 ? PropertyStatus.Empty : PropertyStatus.Available;
    }

    protected object Status(byte[] payload, object type)
    {
        if (type == null || type == typeof(byte[]))
            return payload;
        if (type == typeof(string))
            return GetFactory().Encoding.GetString(payload);
        throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), "type");
    }
}

/// <summary>
/// A plain whole number over the layout; ModularPropertyAccessor narrows it to one digit field.
/// </summary>
internal class IntervalAccessorBase : CodecBase
{
    internal IntervalAccessorBase(MetadataReader metadata, EncodedPacket packet, BufferReader record)
        : base(metadata, packet)
    {
    }

    protected virtual long GetModularValue(BufferReader layout, int index)
    {
        return ReadRaw(layout, index);
    }

    protected virtual void SetModularValue(BufferReader layout, int index, long value)
    {
        WriteRaw(layout, index, value);
    }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        attributes.WithNote(GetBitCount(layout).ToString(CultureInfo.InvariantCulture));
    }

    internal override PropertyStatus GetStatus(BufferReader layout, int index)
    {
        return GetBitCount(layout.Clone()) == -1 ? PropertyStatus.NotSet : PropertyStatus.Set;
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        long value = GetModularValue(layout, index);
        if (type == null || type == typeof(long))
            return value;
        return Convert.ChangeType(value, (Type)type, CultureInfo.InvariantCulture);
    }

    internal override void SetPropertyValue(BufferReader layout, int index, object value)
    {
        SetModularValue(layout, index, Convert.ToInt64(value, CultureInfo.InvariantCulture));
    }
}

/// <summary>
/// Whole numbers through IntegerEncoding: signed (kind 1) or unsigned (kind 0).
/// </summary>
internal abstract class IntegerTypeBase : ValueCodec
{
    private readonly IntegerEncoding encoding;

    protected IntegerTypeBase(MetadataReader metadata, EncodedPacket packet, BufferReader record, int kind)
        : base(metadata, packet, record)
    {
        encoding = IntegerEncoding.GetKind(kind);
    }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        int bits = GetBitCount(layout);
        attributes.WithHeader(encoding.GetMinimum(bits).ToString(CultureInfo.InvariantCulture) + ":" + encoding.GetMask(bits).ToString(CultureInfo.InvariantCulture));
        WriteDescription(attributes);
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        int bits = GetBitCount(layout.Clone());
        long raw = ReadRaw(layout, index);
        if (IsDefaultValue(raw))
            return null;
        return ConvertForType(encoding.WithBits(bits, raw), type);
    }

    protected override long ConvertToRangedValue(int bits, object value)
    {
        long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
        if (number < encoding.GetMinimum(bits) || number > encoding.GetMask(bits))
            throw new ArgumentOutOfRangeException("value", value, ErrorMessages2.RangeErrorMessage());
        return encoding.Encode(bits, number);
    }
}

internal sealed class TinyIntType : IntegerTypeBase
{
    internal TinyIntType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record, 0) { }
}

internal sealed class UnsignedType : IntegerTypeBase
{
    internal UnsignedType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record, 0) { }
}

internal sealed class LongType : IntegerTypeBase
{
    internal LongType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record, 1) { }
}

/// <summary>
/// A number with a fixed count of decimal places (record: the count).
/// </summary>
internal class DecimalType : ValueCodec
{
    private readonly int scale;

    internal DecimalType(MetadataReader metadata, EncodedPacket packet, BufferReader record)
        : this(metadata, packet, record, -1)
    {
    }

    protected DecimalType(MetadataReader metadata, EncodedPacket packet, BufferReader record, int fixedScale)
        : base(metadata, packet, record)
    {
        scale = fixedScale >= 0 ? fixedScale : record.ReadUInt24();
    }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        attributes.WithNote(scale.ToString(CultureInfo.InvariantCulture));
        WriteDescription(attributes);
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        long raw = ReadRaw(layout, index);
        if (IsDefaultValue(raw))
            return null;
        decimal value = raw;
        for (int i = 0; i < scale; i++)
            value /= 10;
        return type == null || type == typeof(decimal) ? (object)value : Convert.ChangeType(value, (Type)type, CultureInfo.InvariantCulture);
    }

    protected override long ConvertToRangedValue(int bits, object value)
    {
        decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        for (int i = 0; i < scale; i++)
            number *= 10;
        if (number < 0 || (bits < 64 && number > ((1L << bits) - 1)))
            throw new ArgumentOutOfRangeException("value", value, ErrorMessages2.RangeErrorMessage());
        return decimal.ToInt64(decimal.Round(number));
    }
}

/// <summary>
/// Money in hundredths.
/// </summary>
internal sealed class CurrencyType : DecimalType
{
    internal CurrencyType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record, 2) { }
}

/// <summary>
/// A time of day or duration in whole seconds.
/// </summary>
internal sealed class TimeType : ValueCodec
{
    internal TimeType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record) { }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        WriteDescription(attributes);
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        long raw = ReadRaw(layout, index);
        if (IsDefaultValue(raw))
            return null;
        if (type == null || type == typeof(TimeSpan))
            return TimeSpan.FromSeconds(raw);
        return ConvertForType(raw, type);
    }

    protected override long ConvertToRangedValue(int bits, object value)
    {
        if (value is TimeSpan)
            return (long)((TimeSpan)value).TotalSeconds;
        return Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// A calendar date packed as year-2000 (7 bits), month (4 bits) and day (5 bits).
/// </summary>
internal sealed class DateCodec : ValueCodec
{
    internal DateCodec(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record) { }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        WriteDescription(attributes);
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        long raw = ReadRaw(layout, index);
        if (IsDefaultValue(raw) || raw == 0)
            return null;
        DateTime date = new DateTime(2000 + (int)((raw >> 9) & 0x7F), (int)((raw >> 5) & 0xF), (int)(raw & 0x1F));
        return type == null || type == typeof(DateTime) ? (object)date : ConvertForType(raw, type);
    }

    protected override long ConvertToRangedValue(int bits, object value)
    {
        if (!(value is DateTime))
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        DateTime date = (DateTime)value;
        if (date.Year < 2000 || date.Year > 2127)
            throw new ArgumentOutOfRangeException("value", value, ErrorMessages2.RangeErrorMessage());
        return ((date.Year - 2000) << 9) | (date.Month << 5) | date.Day;
    }
}

/// <summary>
/// A 16-byte identifier.
/// </summary>
internal sealed class GuidType : BlockRecordBase
{
    internal GuidType(MetadataReader metadata, EncodedPacket packet, BufferReader record) : base(metadata, packet, record) { }

    internal override void Describe(AttributeMap attributes, BufferReader layout)
    {
        attributes.WithNote(GetBlockSize(layout).ToString(CultureInfo.InvariantCulture));
    }

    internal override PropertyStatus GetStatus(BufferReader layout, int index)
    {
        return GetBlockSize(layout.Clone()) != 16 ? PropertyStatus.Blocked : PropertyStatus.Available;
    }

    internal override object GetValue(BufferReader layout, int index, object type)
    {
        byte[] block = ReadBlock(layout, index);
        if (type == typeof(byte[]))
            return block;
        return new Guid(block);
    }

    internal override void SetPropertyValue(BufferReader layout, int index, object value)
    {
        if (value is Guid)
            value = ((Guid)value).ToByteArray();
        base.SetPropertyValue(layout, index, value);
    }
}

/// <summary>
/// The bytes of one message of a driver type (typeIndex, a SectionHeader offset); properties are
/// found by name through the type's property list.
/// </summary>
internal sealed class EncodedPacket
{
    private readonly MessageFactory factory;
    private readonly int typeIndex;
    private byte[] data;

    internal EncodedPacket(MessageFactory factory, int typeIndex, byte[] data)
    {
        this.factory = factory;
        this.typeIndex = typeIndex;
        this.data = data;
    }

    internal MessageFactory GetFactory()
    {
        return factory;
    }

    internal int GetTypeIndex()
    {
        return typeIndex;
    }

    internal byte[] GetData()
    {
        return data;
    }

    internal object GetProperty(string name, int index, object type)
    {
        FixupReference entry = FindEntry(name);
        MetadataReader metadata = factory.GetDriver();
        return metadata.CreateValueType(entry.CodecRecord, this).GetValue(metadata.GetRecordView(entry.LayoutRecord), index, type);
    }

    internal void SetProperty(string name, int index, object value)
    {
        FixupReference entry = FindEntry(name);
        MetadataReader metadata = factory.GetDriver();
        metadata.CreateValueType(entry.CodecRecord, this).SetPropertyValue(metadata.GetRecordView(entry.LayoutRecord), index, value);
    }

    internal PropertyStatus GetPropertyStatus(string name, int index)
    {
        FixupReference entry = FindEntry(name);
        MetadataReader metadata = factory.GetDriver();
        return metadata.CreateValueType(entry.CodecRecord, this).GetStatus(metadata.GetRecordView(entry.LayoutRecord), index);
    }

    /// <summary>
    /// Every run of every property must lie inside the bytes.
    /// </summary>
    internal bool IsValid()
    {
        MetadataReader metadata = factory.GetDriver();
        int list = metadata.GetTypeInfo(typeIndex).Maximum;
        if (list == 0)
            return true;
        BufferReader reader = metadata.GetRecordView(list);
        int count = reader.ReadUInt24();
        while (count-- > 0) {
            reader.ReadUInt24();
            FixupReference entry = metadata.GetMethodInfo(reader.ReadUInt24());
            if (entry.IsLogical())
                continue;
            BufferReader layout = metadata.GetRecordView(entry.LayoutRecord);
            int value;
            while ((value = layout.ReadUInt24()) != 0) {
                FixupRecord record = new FixupRecord(value);
                if (record.GetOffset() + record.GetLength() > data.Length)
                    return false;
            }
        }
        return true;
    }

    internal void Validate()
    {
        if (!IsValid())
            throw new InternalErrorException(9704449);
    }

    internal byte[] ReadBytes(BufferReader layout, int index)
    {
        int size = MeasureSize(layout.Clone(), null);
        byte[] bytes = new byte[size];
        int at = 0;
        int value;
        while ((value = layout.ReadUInt24()) != 0) {
            FixupRecord record = new FixupRecord(value);
            int offset = record.GetOffset() + index * size;
            for (int i = 0; i < record.GetLength(); i++)
                bytes[at++] = offset + i < data.Length ? data[offset + i] : (byte)0;
        }
        return bytes;
    }

    /// <summary>
    /// Stores the bytes over the layout's runs; a shorter value is zero-filled, a repeat past the end
    /// grows the message.
    /// </summary>
    internal void WriteBytes(BufferReader layout, int index, byte[] bytes)
    {
        int size = MeasureSize(layout.Clone(), null);
        if (bytes.Length > size)
            throw new ArgumentException(ErrorMessages2.RangeErrorMessage(), "value");
        int at = 0;
        int value;
        while ((value = layout.ReadUInt24()) != 0) {
            FixupRecord record = new FixupRecord(value);
            int offset = record.GetOffset() + index * size;
            if (offset + record.GetLength() > data.Length)
                Array.Resize(ref data, offset + record.GetLength());
            for (int i = 0; i < record.GetLength(); i++, at++)
                data[offset + i] = at < bytes.Length ? bytes[at] : (byte)0;
        }
    }

    /// <summary>
    /// Total byte length of a layout's runs.
    /// </summary>
    internal static int MeasureSize(BufferReader layout, EncodedPacket packet)
    {
        int size = 0;
        int value;
        while ((value = layout.ReadUInt24()) != 0)
            size += new FixupRecord(value).GetLength();
        return size;
    }

    /// <summary>
    /// A condition record is [property entry][value]: 1 when that property of the packet (or else
    /// of the body) holds the value, else 0; entry 0 makes the value itself the result.
    /// </summary>
    internal static long EvaluateCondition(EncodedPacket packet, EncodedPacket body, BufferReader record, int index)
    {
        int entryId = record.ReadUInt24();
        long expected = record.ReadUInt24();
        if (entryId == 0)
            return expected;
        EncodedPacket source = packet ?? body;
        if (source == null)
            return 0L;
        MetadataReader metadata = source.factory.GetDriver();
        FixupReference entry = metadata.GetMethodInfo(entryId);
        byte[] bytes = source.ReadBytes(metadata.GetRecordView(entry.LayoutRecord), index);
        long actual = 0;
        for (int i = 0; i < bytes.Length; i++)
            actual = (actual << 8) | bytes[i];
        return actual == expected ? 1L : 0L;
    }

    private FixupReference FindEntry(string name)
    {
        if (name == null)
            throw new ArgumentNullException("name", ErrorMessages2.xc());
        MetadataReader metadata = factory.GetDriver();
        int list = typeIndex == 0 ? 0 : metadata.GetTypeInfo(typeIndex).Maximum;
        int label = list == 0 ? 0 : metadata.FindNameIndex(name);
        int entryId = label == 0 ? 0 : metadata.FindIndexInTable(list, label);
        if (entryId == 0)
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), name), "name");
        return metadata.GetMethodInfo(entryId);
    }
}

/// <summary>
/// A message built by MessageFactory, over one packet.
/// </summary>
internal sealed class MessageAdapter : IMessage
{
    private readonly MessageFactory factory;
    private readonly EncodedPacket packet;

    internal MessageAdapter(MessageFactory factory, EncodedPacket packet)
    {
        this.factory = factory;
        this.packet = packet;
    }

    public IMessageFactory Factory {
        get { return factory; }
    }

    /// <summary>
    /// One instance per message; only 1 may be assigned.
    /// </summary>
    public int Count {
        get { return 1; }
        set {
            if (value != 1)
                throw new ArgumentException(ErrorMessages2.xr());
        }
    }

    public IMessageInfo Info {
        get { return new MessageInfo(factory.GetDriver(), 0, packet.GetTypeIndex()); }
    }

    public bool Valid {
        get { return packet.IsValid(); }
    }

    public object GetProperty(string id, int index, object aux)
    {
        return packet.GetProperty(id, index, aux);
    }

    public void SetProperty(string id, int index, object value)
    {
        packet.SetProperty(id, index, value);
    }

    public PropertyStatus GetPropertyStatus(string id, int index)
    {
        return packet.GetPropertyStatus(id, index);
    }

    /// <summary>
    /// A copy of the bytes and the type; false when the message has no driver type.
    /// </summary>
    internal KeyValuePair<byte[], bool> TakeSnapshot(out int id)
    {
        id = packet.GetTypeIndex();
        return new KeyValuePair<byte[], bool>((byte[])packet.GetData().Clone(), id != 0);
    }
}

/// <summary>
/// Description of one message type; label 0 is looked up from the key table.
/// </summary>
internal sealed class MessageInfo : IMessageInfo
{
    private readonly MetadataReader metadata;
    private readonly int label;
    private readonly int typeIndex;

    internal MessageInfo(MetadataReader metadata, int label, int typeIndex)
    {
        this.metadata = metadata;
        this.typeIndex = typeIndex;
        this.label = label != 0 ? label : FindLabel(metadata, typeIndex);
    }

    public string Id {
        get { return label == 0 ? null : metadata.GetRecordView(label).ReadZeroTerminatedString(); }
    }

    public IAttributeCollection Attributes {
        get { return new AttributeMap(); }
    }

    public IPropertyInfoCollection Properties {
        get { return new PropertyInfoCollection(metadata, typeIndex == 0 ? 0 : metadata.GetTypeInfo(typeIndex).Maximum); }
    }

    private static int FindLabel(MetadataReader metadata, int typeIndex)
    {
        BufferReader table = metadata.GetKeyTable();
        int count = table.ReadUInt24();
        int start = table.GetCurrentOffset();
        for (int i = 0; i < count; i++) {
            BufferReader entry = metadata.GetRecordView(start + i * 3).ReadReference();
            int result = entry.GetCurrentOffset();
            int key = entry.ReadUInt24();
            if (result == typeIndex)
                return key;
        }
        return 0;
    }
}

/// <summary>
/// The message types of a driver, in key-table order; key 0 (the factory record) is left out.
/// </summary>
internal sealed class MessageInfoCollection : IMessageInfoCollection
{
    private readonly MetadataReader metadata;

    internal MessageInfoCollection(MetadataReader metadata)
    {
        this.metadata = metadata;
    }

    public IMessageInfo this[string messageName] {
        get {
            if (messageName == null)
                throw new ArgumentNullException("messageName", ErrorMessages2.xc());
            int label = metadata.FindNameIndex(messageName);
            int typeIndex = label == 0 ? 0 : metadata.FindKeyIndex(label);
            if (typeIndex == 0)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), messageName), "messageName");
            return new MessageInfo(metadata, label, typeIndex);
        }
    }

    public IEnumerator<IMessageInfo> GetEnumerator()
    {
        BufferReader table = metadata.GetKeyTable();
        int count = table.ReadUInt24();
        int start = table.GetCurrentOffset();
        for (int i = 0; i < count; i++) {
            BufferReader entry = metadata.GetRecordView(start + i * 3).ReadReference();
            int result = entry.GetCurrentOffset();
            int key = entry.ReadUInt24();
            if (key != 0)
                yield return new MessageInfo(metadata, key, result);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// Type of a stored message: its first byte is the code looked up in the header table.
/// </summary>
internal partial struct MessageHeader
{
    internal static int GetTypeId(MetadataReader metadata, byte[] bytes)
    {
        BufferReader table = metadata.GetHeaderTable();
        int count = table.ReadUInt24();
        int start = table.GetCurrentOffset();
        int typeIndex = bytes.Length == 0 ? 0 : metadata.FindIntKey(count, start, bytes[0]);
        if (typeIndex == 0)
            throw new InternalErrorException(9704450);
        return typeIndex;
    }
}

/// <summary>
/// Type lookup of a packet built from bytes.
/// </summary>
internal static class PacketTypeLookup
{
    internal static int GetTypeId(MetadataReader metadata, byte[] bytes)
    {
        return MessageHeader.GetTypeId(metadata, bytes);
    }
}

internal sealed partial class MetadataReader
{
    /// <summary>
    /// Claims an image that starts with AC E2 4D 44; the score is the length stored in bytes 8..11.
    /// </summary>
    internal struct PrimaryDriverFactory : MessageDriverBase.IDriverFactory
    {
        public int GetMatchScore(byte[] binary)
        {
            if (binary[0] != 0xAC || binary[1] != 0xE2 || binary[2] != 0x4D || binary[3] != 0x44)
                return -1;
            int length = (binary[8] << 24) | (binary[9] << 16) | (binary[10] << 8) | binary[11];
            return length < 31 ? -1 : length;
        }

        public IMessageDriver CreateDriver(byte[] binary)
        {
            int flag = (binary[12] << 24) | (binary[13] << 16) | (binary[14] << 8) | binary[15];
            return new MetadataReader(binary, flag);
        }
    }
}

/// <summary>
/// Starts an asynchronous operation's completion: callback and wait handle.
/// </summary>
internal abstract class AsyncOperation : IAsyncResult
{
    private readonly AsyncCallback callback;
    private readonly object state;
    private readonly System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
    private volatile bool completed;
    private Exception error;

    protected AsyncOperation(AsyncCallback callback, object state)
    {
        this.callback = callback;
        this.state = state;
    }

    public object AsyncState { get { return state; } }
    public System.Threading.WaitHandle AsyncWaitHandle { get { return done; } }
    public bool CompletedSynchronously { get { return false; } }
    public bool IsCompleted { get { return completed; } }

    internal Exception GetError()
    {
        return error;
    }

    protected void Complete(Exception e)
    {
        error = e;
        completed = true;
        done.Set();
        if (callback != null)
            callback(this);
    }
}
