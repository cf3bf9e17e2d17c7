#pragma warning disable C1801
#pragma warning disable S1104
#pragma warning disable S1227
#pragma warning disable T1901
#pragma warning disable VSTHRD101

/// <summary>
/// Captures only a cursor position; Write, ReadText and Measure ignore their arguments, so all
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

    public int Measure(TableProtocolDriver con)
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

