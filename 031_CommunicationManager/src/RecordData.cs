/// <summary>
/// Mutable holder for a record's sequence number, payload bytes, timestamp and flags, each with a
/// separate setter. Fields stay zero, and the payload null, until set, and the payload array is
/// kept by reference.
/// </summary>
internal sealed class RecordData : ReadOptions
{
    private int sequence;
    private byte[] payload;
    private long timestamp;
    private int flags;

    public RecordData()
    {
    }

    public int Sequence =>
            sequence;

    public void SetSequence(int value) =>
            sequence = value;

    public byte[] Payload =>
            payload;

    public void SetPayload(byte[] value) =>
            payload = value;

    public long Timestamp =>
            timestamp;

    public void SetTimestamp(long value) =>
            timestamp = value;

    public int Flags() =>
            flags;

    public void SetFlags(int value) =>
            flags = value;
}
