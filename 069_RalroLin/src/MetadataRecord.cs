/// <summary>
/// Holds a record's kind, payload, timestamp and length. Each value is read through a getter and
/// changed only through its Set method, which stores it without checks and keeps the payload array
/// by reference.
/// </summary>
internal sealed class MetadataRecord : IByteSource
{
    private int _kind;

    private byte[] _payload;

    private long _timestamp;

    private int _length;

    public int Kind
    {
        get { return _kind; }
    }

    public void SetKind(int value)
    {
        _kind = value;
    }

    public byte[] Payload
    {
        get { return _payload; }
    }

    public void SetPayload(byte[] value)
    {
        _payload = value;
    }

    public long Timestamp
    {
        get { return _timestamp; }
    }

    public void SetTimestamp(long value)
    {
        _timestamp = value;
    }

    public int GetLength()
    {
        return _length;
    }

    public void SetLength(int value)
    {
        _length = value;
    }
}
