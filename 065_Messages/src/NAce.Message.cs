#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S1227
#pragma warning disable T1901
#pragma warning disable VSTHRD101

/// <summary>
/// Captures only a cursor position; Write, ReadText and ComputeHash ignore their arguments, so all
/// real behaviour sits in ReadField.
/// </summary>
internal struct FieldDecoder : IRecordWriter
{
    private readonly int position;

    internal FieldDecoder(ByteCursor buf)
    {
        position = buf.GetPosition();
    }

    public void Write(TableProtocolDriver con, AttributeMap val)
    {
    }

    public string ReadText(TableProtocolDriver con)
    {
        return StringTable.Get(126760980);
    }

    public int ComputeHash(TableProtocolDriver con)
    {
        return 0;
    }

    internal int ReadField(DataSource source)
    {
        // Resolves against whatever source is passed in, so one decoder can be reused across
        // sources sharing the same table layout.
        return ChainWalker.FindMatchingValue(source, position);
    }
}

internal sealed class MessageFactory : global::Ace.IMessageFactory
{
    private readonly MetadataReader metadata;
    private readonly EncodedPacket body;
    private System.Text.Encoding encoding = System.Text.Encoding.Default;

    /// <summary>
    /// Type index zero from FindKeyIndex means no factory-level record exists; body then stays null
    /// and the property methods throw NotSupportedException.
    /// </summary>
    internal MessageFactory(MetadataReader db)
    {
        metadata = db;
        int typeIndex = db.FindKeyIndex(0);
        if (typeIndex != 0)
        {
            BufferReader meta = db.GetRecordView(db.GetTypeInfo(typeIndex).Minimum);
            // The factory record must be the unconditional form, tag 1; the conditional form that
            // FindMessageData accepts is rejected here.
            if (meta.ReadInt32() != 1)
                throw new global::Ace.InternalErrorException(9701376);
            // Three integers precede the data block and are skipped, matching the same layout read
            // in FindMessageData.
            meta.ReadInt32();
            meta.ReadInt32();
            meta.ReadInt32();
            body = new EncodedPacket(this, typeIndex, meta.ReadBlock().ToArray());
        }
    }

    public System.Text.Encoding Encoding {
        get {
            return encoding;
        }

        // A null encoding is rejected so later text conversions always have one to use.
        set {
            if (value == null)
                throw new global::System.ArgumentNullException(StringTable.Get(126761676), ErrorMessages2.NullEncoding());
            encoding = value;
        }
    }

    public global::Ace.IMessageDriver Driver {
        get {
            return metadata;
        }
    }

    internal EncodedPacket GetBody()
    {
        return body;
    }

    internal MetadataReader GetDriver()
    {
        return metadata;
    }

    public global::Ace.IMessage CreateMessage(string name)
    {
        if (name == null)
            throw new global::System.ArgumentNullException(StringTable.Get(126761687), ErrorMessages2.NullName());
        // Zero is the not-found value for both the name lookup and the key lookup below.
        int id = metadata.FindNameIndex(name);
        if (id == 0)
            throw new global::System.ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.Get(126761690));
        int typeIndex = metadata.FindKeyIndex(id);
        if (typeIndex == 0)
            throw new global::System.ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.Get(126761709));
        // Null means the record had an unknown tag or no condition matched.
        byte[] meta = FindMessageData(typeIndex);
        if (meta == null)
            throw new global::System.ArgumentException(StringTable.Get(126761712), StringTable.Get(126761300));
        return new MessageAdapter(this, new EncodedPacket(this, typeIndex, meta));
    }

    public global::Ace.IMessage LoadMessage(System.IO.Stream strm)
    {
        // The frame payload must be non-empty; a zero-length frame is treated as corrupt rather
        // than an empty message.
        byte[] meta = FrameIO.ReadFrame(strm, metadata.ProtocolType);
        if (meta.Length == 0)
            throw new global::Ace.InternalErrorException(9704448);
        // The type id comes from the raw bytes, before fixups change the layout.
        int id = MessageHeader.GetTypeId(metadata, meta);
        bool fixedUp = false;
        EncodedPacket msg;
        ByteFixups fixups = new ByteFixups(metadata, id);
        if (fixups.HasFixups())
        {
            meta = fixups.ApplyFixups(meta);
            fixedUp = true;
        }
        msg = new EncodedPacket(this, id, meta);
        // Validation runs only after a rewrite, to catch a fixup that produced an inconsistent
        // layout.
        if (fixedUp)
            msg.Validate();
        return new MessageAdapter(this, msg);
    }

    public void StoreMessage(System.IO.Stream strm, global::Ace.IMessage msg)
    {
        if (strm == null)
            throw new global::System.ArgumentNullException(StringTable.Get(126761311), ErrorMessages2.NullStream());
        if (msg == null)
            throw new global::System.ArgumentNullException(StringTable.Get(126761314), ErrorMessages2.NullMessage());
        MessageAdapter meta = msg as MessageAdapter;
        // Only messages built by this library carry the snapshot and factory needed below.
        if (!(msg is MessageAdapter))
            throw new global::System.ArgumentException(ErrorMessages2.MessageTypeMismatch(), StringTable.Get(126761333));
        // Messages from another factory may use different metadata, so their bytes would not match
        // this factory's type ids and fixups.
        if (meta.Factory != this)
            throw new global::System.ArgumentException(ErrorMessages2.WrongFactory(), StringTable.Get(126761336));
        int id;
        global::System.Collections.Generic.KeyValuePair<byte[], bool> buf = meta.TakeSnapshot(out id);
        // The flag is false when the message has no metadata; the bytes are attached to the
        // exception data for diagnosis.
        if (!buf.Value)
            throw new global::System.ArgumentException(ErrorMessages2.NoMetaData(), StringTable.Get(126761219)) {
                Data = {
                    { StringTable.Get(126761233), buf.Key }
                }
            };
        ByteFixups fixups = new ByteFixups(GetDriver(), id);
        byte[] data = buf.Key;
        if (fixups.HasFixups())
        {
            // Reverse fixups shrink the in-memory layout back to the stored form; the shrunk bytes
            // are re-parsed as a check before anything reaches the stream.
            data = fixups.ApplyFixupsReverse(data);
            new EncodedPacket(this, id, data).Validate();
        }
        FrameIO.WriteFrame(strm, metadata.ProtocolType, data);
    }

    public object GetProperty(string name, int mod, object typeId)
    {
        if (body == null)
            throw new global::System.NotSupportedException(ErrorMessages2.PropertiesNotSupported());
        return body.GetProperty(name, mod, typeId);
    }

    public void SetProperty(string name, int mod, object val)
    {
        if (body == null)
            throw new global::System.NotSupportedException(ErrorMessages2.PropertiesNotSupported());
        body.SetProperty(name, mod, val);
    }

    /// <summary>
    /// Tag 1 holds the data directly, tag 0 a list of condition and data pairs ended by a zero
    /// condition, and any other tag yields null.
    /// </summary>
    private byte[] FindMessageData(int id)
    {
        BufferReader meta = metadata.GetRecordView(metadata.GetTypeInfo(id).Minimum);
        int num = meta.ReadInt32();
        if (num != 0)
        {
            if (num == 1)
            {
                meta.ReadInt32();
                meta.ReadInt32();
                meta.ReadInt32();
                return meta.ReadBlock().ToArray();
            }
            return null;
        }
        int condition;
        int dataIndex;
        do {
            condition = meta.ReadInt32();
            if (condition == 0)
                return null;
            dataIndex = meta.ReadInt32();
        }
        while (EncodedPacket.EvaluateCondition(null, body, metadata.GetRecordView(condition), 0) == 0L);
        return metadata.GetRecordView(dataIndex).ReadBlock().ToArray();
    }
}

internal sealed partial class ByteCursor
{
    private readonly byte[] buffer;
    private int position;

    /// <summary>
    /// Position zero is refused, so an offset of zero can never name a valid slice; the position
    /// must also lie inside the buffer.
    /// </summary>
    internal ByteCursor(byte[] buf, int pos)
    {
        if (pos <= 0)
            throw new global::Ace.InternalErrorException(12722688);
        if (pos >= buf.Length)
            throw new global::Ace.InternalErrorException(12722689);
        buffer = buf;
        position = pos;
    }

    internal int GetPosition()
    {
        return position;
    }

    public ByteCursor Clone()
    {
        return new ByteCursor(buffer, position);
    }

    internal ByteCursor Offset(int idx, int len)
    {
        // Moves by whole elements: for example idx 3 and len 4 advance 12 bytes.
        return new ByteCursor(buffer, position + idx * len);
    }

    internal bool IsNull()
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(12723981);
        return buffer[position] == 0;
    }

    internal bool IsNegative()
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(13043968);
        // Bit 6 of the first byte is the sign flag of the variable-length number format read by
        // ReadBoundedNumber.
        return (buffer[position] & 64) != 0;
    }

    /// <summary>
    /// Advances past one variable-length number by following continuation bits; there is no bounds
    /// check, so the number must end inside the buffer.
    /// </summary>
    internal ByteCursor SkipVarint()
    {
        byte[] numArray;
        int index;
        do {
            numArray = buffer;
            index = position;
            position = index + 1;
        }
        while ((numArray[index] & 128) != 0);
        return this;
    }

    internal int ReadCheckedInt(bool zero)
    {
        int min = global::System.Decimal.ToInt32(ReadBoundedNumber(0M, (global::System.Decimal)(buffer.Length - 1)));
        // Offsets below 16 are refused; with zero set, a value of zero is allowed as well.
        if (min < 16 && (!zero || zero && min != 0))
            throw new global::Ace.InternalErrorException(12845824);
        return min;
    }

    internal int ReadInt32()
    {
        return global::System.Decimal.ToInt32(ReadBoundedNumber(0M, new global::System.Decimal(int.MaxValue)));
    }

    internal ByteCursor ReadSlice()
    {
        int pos = ReadCheckedInt(false);
        return new ByteCursor(buffer, pos);
    }

    internal string ReadString()
    {
        int startIndex = position;
        // Scans to the zero terminator, which must lie inside the buffer; the result excludes the
        // terminator.
        while (buffer[position] != (byte)0) {
            int next = position + 1;
            position = next;
            if (next >= buffer.Length)
                throw new global::Ace.InternalErrorException(12722704);
        }

        return System.Text.Encoding.UTF8.GetString(buffer, startIndex, position - startIndex);
    }

    /// <summary>
    /// Returns a negative value when the stored string ends first, the byte difference at the first
    /// mismatch, 0 on an exact match, and 1 when seq is a strict prefix.
    /// </summary>
    internal int ComparePrefix(byte[] seq)
    {
        int length = seq.Length;
        for (int index = 0; index < length; ++index) {
            if (position + index >= buffer.Length)
                throw new global::Ace.InternalErrorException(12722944);
            int num1 = buffer[position + index];
            if (num1 == 0)
                return -1;
            int num2 = num1 - seq[index];
            if (num2 != 0)
                return num2;
        }
        if (position + length >= buffer.Length)
            throw new global::Ace.InternalErrorException(12722945);
        return buffer[position + length] == 0 ? 0 : 1;
    }

    /// <summary>
    /// The first byte holds 6 value bits, bit 6 as sign and bit 7 as continuation, and later bytes
    /// 7 value bits each. A negative number starts from -64, so 0x7F decodes to -1 and 0x81 0x05
    /// decodes to 133.
    /// </summary>
    internal global::System.Decimal ReadBoundedNumber(
        global::System.Decimal min,
        global::System.Decimal max)
    {
        if (position >= buffer.Length)
            throw new global::Ace.InternalErrorException(12846338);
        global::System.Decimal num = 0M;
        global::System.Predicate<global::System.Decimal> check = PredicateCache.CompletePredicate ??
            (PredicateCache.CompletePredicate = new global::System.Predicate<global::System.Decimal>(PredicateCache.Instance.IsPositiveOverflow));
        if ((buffer[position] & 64) != 0) {
            num = new global::System.Decimal(-64);
            check = PredicateCache.NegativePredicate ??
                (PredicateCache.NegativePredicate = new global::System.Predicate<global::System.Decimal>(PredicateCache.Instance.IsNegativeOverflow));
        }
        num += (global::System.Decimal)((byte)((uint)buffer[position] & 63U));
        while ((buffer[position++] & 128) != 0) {
            if (position >= buffer.Length)
                throw new global::Ace.InternalErrorException(12846340);
            // Overflow is checked before each multiply by 128, so the accumulator cannot grow past
            // what the predicates allow.
            if (check.Invoke(num))
                throw new global::Ace.InternalErrorException(12846341);
            num *= new global::System.Decimal(128);
            num += (global::System.Decimal)((byte)((uint)buffer[position] & (uint)sbyte.MaxValue));
        }
        // Range is checked only after full decoding, and position has already moved past the
        // number when this throws.
        if (num < min || num > max)
            throw new global::Ace.InternalErrorException(12846342);
        return num;
    }

    [global::System.Serializable]
    private sealed partial class PredicateCache
    {
        public static global::System.Predicate<global::System.Decimal> CompletePredicate;
        public static global::System.Predicate<global::System.Decimal> NegativePredicate;
        public static readonly PredicateCache Instance = new PredicateCache();
    }
}
