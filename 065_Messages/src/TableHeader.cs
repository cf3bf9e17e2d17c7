/// <summary>
/// Four ReadUInt24 values read in field order from the reader and exposed as readonly fields.
/// </summary>
internal struct TableHeader {
    internal readonly int FirstValue;
    internal readonly int SecondValue;
    internal readonly int ThirdValue;
    internal readonly int FourthValue;
    internal TableHeader(BufferReader reader) {
        FirstValue = reader.ReadUInt24();
        SecondValue = reader.ReadUInt24();
        ThirdValue = reader.ReadUInt24();
        FourthValue = reader.ReadUInt24();
    }
}
