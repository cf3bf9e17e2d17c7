/*
 * Base for properties whose value lives in a byte block. Subclasses decode status and value from
 * the bytes and encode new values into them, while the constructor picks a narrow or wide integer
 * codec from the metadata. Reads and writes both go through ReadBytes on the metadata cursor.
 */
#pragma warning disable C1801
#pragma warning disable S1871
#pragma warning disable S2259
#pragma warning disable S2445
#pragma warning disable S3023
#pragma warning disable S3878
#pragma warning disable S907
#pragma warning disable T1901
#pragma warning disable T4001

internal abstract partial class PropertyAccessor : CodecBase
{
    protected readonly IValueCodec codec;

    protected abstract global::Ace.PropertyStatus ReadStatus(byte[] buf);

    protected abstract object DecodeValue(byte[] buf, object typeId);

    protected abstract void EncodeValue(byte[] buf, object val);

    internal PropertyAccessor(MetadataReader db, EncodedPacket typeId, BufferReader buf)
        : base(db, typeId)
    {
        // A leading int selects the codec: 1 for narrow, 2 for wide, and any other value throws.
        switch (buf.ReadInt32()) {
        case 1:
            codec = new NarrowCodec();
            break;
        case 2:
            codec = new WideCodec();
            break;
        default:
            throw new global::Ace.InternalErrorException(210688);
        }
    }

    internal override global::Ace.PropertyStatus GetPropertyStatus(
        BufferReader meta,
        int ct)
    {
        // The raw peek uses a clone so meta is still at the field for ReadBytes. A raw value of -1
        // is reported as Undefined.
        return ReadRaw(meta.Clone()) != -1
            ? ReadStatus(ReadBytes(meta, ct))
            : global::Ace.PropertyStatus.Undefined;
    }

    internal override object GetPropertyValue(
        BufferReader meta,
        int ct,
        object typeId)
    {
        byte[] buf = ReadBytes(meta, ct);
        return DecodeValue(buf, typeId);
    }

    internal override void SetPropertyValue(BufferReader strm, int ct, object val)
    {
        // Read-modify-write: the current bytes are read through a clone, changed in place by
        // EncodeValue and written back, so bytes that EncodeValue leaves alone keep their old
        // contents.
        byte[] buf = ReadBytes(strm.Clone(), ct);
        EncodeValue(buf, val);
        WriteRaw(strm, ct, buf);
    }

    private sealed partial class WideCodec : IValueCodec
    {
        private const global::System.Decimal LowerBound = 0M;
        /// <summary>
        /// The wide codec's decimal range runs from zero to Decimal.MaxValue.
        /// </summary>
        private const global::System.Decimal UpperBound = global::System.Decimal.MaxValue;

        public WideCodec()
        {
        }
    }

    private sealed partial class NarrowCodec : IValueCodec
    {
        public NarrowCodec()
        {
        }
    }

    protected interface IValueCodec
    {
        string GetTypeName();

        string GetFormatName();

        string GetDescription();

        int ReadInt(byte[] buf);

        void WriteInt(byte[] buf, int value, EncodedPacket packet);

        global::System.Decimal ReadDecimal(byte[] buf);

        void WriteDecimal(byte[] buf, global::System.Decimal value);

        byte[] Normalize(byte[] buf);

        byte[] EncodeWithContext(byte[] buf, EncodedPacket packet);
    }
}
