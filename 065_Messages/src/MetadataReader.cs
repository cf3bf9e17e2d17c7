/*
 * Reads a metadata byte image whose header holds 3-byte big-endian positions at offsets 16, 19,
 * 22, 25 and 28, locating the version record, name table, key table, header table and record
 * count. Binary searches over sorted tables map names and keys to record offsets, returning 0 when
 * nothing matches. Section headers, fixup references and regular expressions are built from
 * records on demand and cached by offset through weak references. CreateValueType turns a type
 * record into the matching codec, and the overrides build the attributes, info collections and
 * factory that MessageDriverBase exposes.
 */
using  Ace;
using  System;
using  System.Globalization;
using  System.Collections.Generic;
using  System.Text.RegularExpressions;

internal sealed partial class MetadataReader : MessageDriverBase {
    private readonly byte[] data;
    /// <summary>
    /// A negative value makes GetProtocolType read its four bytes at offset 12 instead of 4.
    /// </summary>
    private readonly int formatFlag;
    /// <summary>
    /// Each cache maps a record offset to a weak reference, so a cached object can be collected and
    /// is rebuilt on the next request; each dictionary is locked while it is read or filled.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, System.WeakReference> sectionCache = new System.Collections.Generic.Dictionary<int,System.WeakReference>();
    private System.Collections.Generic.Dictionary<int, System.WeakReference> fixupCache = new System.Collections.Generic.Dictionary<int,System.WeakReference>();
    private System.Collections.Generic.Dictionary<int, System.WeakReference> regexCache = new System.Collections.Generic.Dictionary<int,System.WeakReference>();
    private MetadataReader(byte[] bytes, int flag) {
        data = bytes;
        formatFlag = flag;
    }
    internal int GetRecordCount() {
        return (int) ReadNumber(data, 28, 3);
    }
    internal BufferReader GetRecordView(int offset) {
        return new BufferReader(data, offset);
    }
    internal SectionHeader GetTypeInfo(int offset) {
        lock (sectionCache) {
            System.WeakReference reference = null;
            SectionHeader section = null;
            if (!sectionCache.TryGetValue(offset, out reference)) {
                section = new SectionHeader(GetRecordView(offset));
                sectionCache.Add(offset, new System.WeakReference(section));
            } else {
                // A collected target is rebuilt and stored back into the same WeakReference
                // instead of adding a new entry.
                section = reference.Target as SectionHeader;
                if (section == null) {
                    section = new SectionHeader(GetRecordView(offset));
                    reference.Target = section;
                }
            }
            return section;
        }
    }
    internal FixupReference GetMethodInfo(int offset) {
        lock (fixupCache) {
            System.WeakReference reference = null;
            FixupReference fixup = null;
            if (!fixupCache.TryGetValue(offset, out reference)) {
                fixup = new FixupReference(GetRecordView(offset));
                fixupCache.Add(offset, new System.WeakReference(fixup));
            } else {
                fixup = reference.Target as FixupReference;
                if (fixup == null) {
                    fixup = new FixupReference(GetRecordView(offset));
                    reference.Target = fixup;
                }
            }
            return fixup;
        }
    }
    internal Regex GetRegex(int offset) {
        lock (regexCache) {
            System.WeakReference reference = null;
            Regex regex = null;
            if (!regexCache.TryGetValue(offset, out reference)) {
                regex = CreateRegex(offset);
                regexCache.Add(offset, new System.WeakReference(regex));
            } else {
                regex = reference.Target as Regex;
                if (regex == null) {
                    regex = CreateRegex(offset);
                    reference.Target = regex;
                }
            }
            return regex;
        }
    }
    internal int FindNameIndex(string name) {
        // The name table is a 3-byte count followed by 3-byte references to strings in
        // CompareString order; the offset of the matching record is returned, or 0 when the name
        // is absent.
        BufferReader table = GetRecordView((int) ReadNumber(data, 19, 3));
        int low, high, middle, comparison;
        int entryCount = table.ReadUInt24();
        int start = table.GetCurrentOffset();
        low = 0;
        high = entryCount - 1;
        while (low <= high) {
            // Parsed as (low + high) >> 1, because + binds tighter than >>.
            middle = low + high >> 1;
            BufferReader entry = GetRecordView(start + middle * 3).ReadReference();
            int result = entry.GetCurrentOffset();
            comparison = entry.CompareString(name);
            if (comparison < 0) {
                low = middle + 1;
            } else if (comparison > 0) {
                high = middle - 1;
            } else {
                return result;
            }
        }
        return 0;
    }
    internal int FindKeyIndex(int key) {
        BufferReader table = GetKeyTable();
        int low, high, middle, comparison;
        int entryCount = table.ReadUInt24();
        int start = table.GetCurrentOffset();
        low = 0;
        high = entryCount - 1;
        while (low <= high) {
            middle = low + high >> 1;
            BufferReader entry = GetRecordView(start + middle * 3).ReadReference();
            int result = entry.GetCurrentOffset();
            // Key records start with a 3-byte key and the table is ordered by it; the result is
            // the record's offset, or 0 when no key matches.
            comparison = entry.ReadUInt24() - key;
            if (comparison < 0) {
                low = middle + 1;
            } else if (comparison > 0) {
                high = middle - 1;
            } else {
                return result;
            }
        }
        return 0;
    }
    internal BufferReader GetHeaderTable() {
        return GetRecordView((int) ReadNumber(data, 25, 3));
    }
    internal BufferReader GetKeyTable() {
        return GetRecordView((int) ReadNumber(data, 22, 3));
    }
    /// <summary>
    /// Searches a table of 6-byte entries, a 3-byte key then a 3-byte value, sorted by key: with
    /// keys 2, 5, 9 and key 5 the first probe is middle 1, which matches and returns that entry's
    /// value; a miss or an empty table returns 0.
    /// </summary>
    internal int FindIndexInTable(int offset, int key) {
        BufferReader reader = GetRecordView(offset);
        int low, high, middle;
        int entryCount = reader.ReadUInt24();
        if (entryCount > 0) {
            int comparison;
            int start = reader.GetCurrentOffset();
            low = 0;
            high = entryCount - 1;
            while (low <= high) {
                middle = low + high >> 1;
                reader = GetRecordView(middle * 6 + start);
                comparison = key - reader.ReadUInt24();
                if (comparison < 0) {
                    high = middle - 1;
                } else if (comparison > 0) {
                    low = middle + 1;
                } else {
                    return reader.ReadUInt24();
                }
            }
        }
        return 0;
    }
    /// <summary>
    /// Entries are 6 bytes: a 3-byte result, then a reference to an 8-byte big-endian key; the
    /// caller supplies count and start, and a miss returns 0.
    /// </summary>
    internal int FindLongKey(int entryCount, int start, long key) {
        int low = 0;
        int high = entryCount - 1;
        while (low <= high) {
            int middle = low + high >> 1;
            BufferReader entry = GetRecordView(middle * 6 + start);
            int result = entry.ReadUInt24();
            long comparison = key - entry.ReadReference().ReadBigEndianInt64();
            if (comparison < 0) {
                high = middle - 1;
            } else if (comparison > 0) {
                low = middle + 1;
            } else {
                return result;
            }
        }
        return 0;
    }
    /// <summary>
    /// Same 6-byte key/value layout as FindIndexInTable, but with the count and start position
    /// given by the caller.
    /// </summary>
    internal int FindIntKey(int entryCount, int start, int key) {
        int low = 0;
        int high = entryCount - 1;
        while (low <= high) {
            int middle = low + high >> 1;
            BufferReader entry = GetRecordView(middle * 6 + start);
            int comparison = key - entry.ReadUInt24();
            if (comparison < 0) {
                high = middle - 1;
            } else if (comparison > 0) {
                low = middle + 1;
            } else {
                return entry.ReadUInt24();
            }
        }
        return 0;
    }
    internal bool IsNullableType(int offset) {
        TypeTag tag = (TypeTag) GetRecordView(offset).ReadUInt24();
        // Only these two tags report true; all others, including their non-nullable forms, are
        // false.
        if (tag == TypeTag.NullableByteArray || tag == TypeTag.NullableHexString) return true;
        return false;
    }
    /// <summary>
    /// The tag is read first, so each codec constructor receives the record positioned just after
    /// it; nullable and plain variants share one codec, Date and DateTime share DateType with a
    /// flag, and an unknown tag throws.
    /// </summary>
    internal CodecBase CreateValueType(int offset, EncodedPacket packet) {
        BufferReader record = GetRecordView(offset);
        switch ((TypeTag) record.ReadUInt24()) {
        case TypeTag.Interval:
            return new IntervalAccessorBase(this, packet, record);
        case TypeTag.Modular:
            return new ModularPropertyAccessor(this, packet, record);
        case TypeTag.TinyInt:
            return new TinyIntType(this, packet, record);
        case TypeTag.HexString:
        case TypeTag.NullableHexString:
            return new HexStringType(this, packet, record);
        case TypeTag.Long:
            return new LongType(this, packet, record);
        case TypeTag.Float:
            return new FloatType(this, packet, record);
        case TypeTag.Double:
            return new DoubleType(this, packet, record);
        case TypeTag.Framed:
            return new FramedMessageCodec(this, packet, record, false);
        case TypeTag.FramedExtended:
            return new FramedMessageCodec(this, packet, record, true);
        case TypeTag.Date:
            return new DateType(this, packet, record, false);
        case TypeTag.ByteArray:
        case TypeTag.NullableByteArray:
            return new ByteArrayType(this, packet, record);
        case TypeTag.Guid:
            return new GuidType(this, packet, record);
        case TypeTag.Decimal:
            return new DecimalType(this, packet, record);
        case TypeTag.DateTime:
            return new DateType(this, packet, record, true);
        case TypeTag.PackedDate:
            return new DateCodec(this, packet, record);
        case TypeTag.Object:
            return new ObjectType(this, packet, record);
        case TypeTag.Unsigned:
            return new UnsignedType(this, packet, record);
        case TypeTag.Time:
            return new TimeType(this, packet, record);
        case TypeTag.Currency:
            return new CurrencyType(this, packet, record);
        default:
            throw new Ace.InternalErrorException(9569795);
        }
    }
    protected override int GetProtocolType() {
        int offset = formatFlag < 0 ? 12 : 4;
        // Combines four bytes big-endian: bytes 00 00 01 02 give 258.
        return (data[offset] << 24) + (data[offset + 1] << 16) + (data[offset + 2] << 8) + data[offset + 3];
    }
    protected override Ace.IAttributeCollection CreateAttributes() {
        FileVersionRecord record = new FileVersionRecord(GetRecordView((int) ReadNumber(data, 16, 3)));
        // The version record is found through the position stored at offset 16, and the record
        // count is added as the label.
        return new AttributeMap().WithSummary(record.minVersion.ToString()).WithDetail(record.maxVersion.ToString()).WithCode(record.identifier.ToString(StringTable.we(126761914), CultureInfo.InvariantCulture)).
        WithLabel(GetRecordCount());
    }
    protected override Ace.IMessageInfoCollection CreateMessageInfos() {
        return new MessageInfoCollection(this);
    }
    protected override Ace.IPropertyInfoCollection CreatePropertyInfos() {
        int index = FindKeyIndex(0);
        // The record for key 0, when present, supplies the Maximum that sizes the collection;
        // without it the size is 0.
        return new PropertyInfoCollection(this, index > 0 ? GetTypeInfo(index).Maximum : 0);
    }
    protected override Ace.IMessageFactory CreateMessageFactory() {
        return new MessageFactory(this);
    }
    /// <summary>
    /// Reads length bytes as one big-endian unsigned number: bytes 01 02 03 give 0x010203 = 66051.
    /// </summary>
    private static long ReadNumber(byte[] bytes, int offset, int length) {
        long result = 0;
        while (length-- > 0) {
            result = (result << 8) | bytes[offset++];
        }
        return result;
    }
    private Regex CreateRegex(int offset) {
        try {
            // Offset 1 selects a pattern from the string table instead of a record; any failure to
            // build the regex is rethrown as InternalErrorException.
            return new Regex(offset == 1 ? StringTable.we(126761538) : GetRecordView(offset).ReadZeroTerminatedString(),  RegexOptions.Singleline | RegexOptions.CultureInvariant);
        } catch (Exception) {
            throw new Ace.InternalErrorException(10749952);
        }
    }
}
