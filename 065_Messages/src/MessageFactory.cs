/*
 * Creates, loads and stores messages over one metadata reader, and can expose factory-level
 * properties through a body packet built in the constructor. CreateMessage maps a name to a type
 * and picks its initial bytes with FindMessageData. LoadMessage reads a frame and expands fixup
 * fields before wrapping the packet. StoreMessage snapshots a message, compacts those fields and
 * writes a frame. Load and Store mirror each other, so the wire form holds compacted fields while
 * a live packet holds expanded ones.
 */
#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S1227
#pragma warning disable T1901
#pragma warning disable VSTHRD101

internal sealed class MessageFactory : global::Ace.IMessageFactory
{
    private readonly MetadataReader metadata;
    private readonly EncodedPacket body;
    private System.Text.Encoding encoding = System.Text.Encoding.Default;

    internal MessageFactory(MetadataReader db)
    {
        metadata = db;
        // A key index for id 0 marks a factory-level body. Without one, body stays null and
        // GetProperty and SetProperty throw NotSupportedException.
        int typeIndex = db.FindKeyIndex(0);
        if (typeIndex != 0)
        {
            BufferReader meta = db.GetRecordView(db.GetTypeInfo(typeIndex).Minimum);
            // Only the single-block layout, kind 1 in FindMessageData, is accepted here; the three
            // ints after the kind are skipped before the block is read.
            if (meta.ReadInt32() != 1)
                throw new global::Ace.InternalErrorException(9701376);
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
        int id = metadata.FindNameIndex(name);
        // Each lookup step (name to id, id to type, type to data) signals failure with 0 or null,
        // and each failure is reported as an ArgumentException.
        if (id == 0)
            throw new global::System.ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.Get(126761690));
        int typeIndex = metadata.FindKeyIndex(id);
        if (typeIndex == 0)
            throw new global::System.ArgumentException(ErrorMessages2.UnknownMessage(), StringTable.Get(126761709));
        byte[] meta = FindMessageData(typeIndex);
        if (meta == null)
            throw new global::System.ArgumentException(StringTable.Get(126761712), StringTable.Get(126761300));
        return new MessageAdapter(this, new EncodedPacket(this, typeIndex, meta));
    }

    public global::Ace.IMessage LoadMessage(System.IO.Stream strm)
    {
        byte[] meta = FrameIO.ReadFrame(strm, metadata.ProtocolType);
        if (meta.Length == 0)
            throw new global::Ace.InternalErrorException(9704448);
        int id = MessageHeader.GetTypeId(metadata, meta);
        bool fixedUp = false;
        EncodedPacket msg;
        ByteFixups fixups = new ByteFixups(metadata, id);
        // Validation runs only for types that have fixups, after their bytes are expanded.
        if (fixups.HasFixups())
        {
            meta = fixups.ApplyFixups(meta);
            fixedUp = true;
        }
        msg = new EncodedPacket(this, id, meta);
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
        if (!(msg is MessageAdapter))
            throw new global::System.ArgumentException(ErrorMessages2.MessageTypeMismatch(), StringTable.Get(126761333));
        if (meta.Factory != this)
            throw new global::System.ArgumentException(ErrorMessages2.WrongFactory(), StringTable.Get(126761336));
        int id;
        global::System.Collections.Generic.KeyValuePair<byte[], bool> buf = meta.TakeSnapshot(out id);
        // A snapshot flagged false has no usable metadata, and its bytes are attached to the
        // exception's Data.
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
            // Fields are compacted before writing, the reverse of LoadMessage, and the compacted
            // packet is validated before any frame is written.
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

    private byte[] FindMessageData(int id)
    {
        BufferReader meta = metadata.GetRecordView(metadata.GetTypeInfo(id).Minimum);
        // The record starts with a kind. Kind 1 is one fixed block after three skipped ints, kind
        // 0 is a conditional list, and any other kind gives null.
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
        // The conditional list holds pairs of condition and data index, ended by a zero condition,
        // and the first pair whose condition evaluates non-zero against body wins. Example: with
        // pairs (c1, d1) and (c2, d2), c1 false and c2 true, d2's block is returned. If both are
        // false, the terminator yields null.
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

