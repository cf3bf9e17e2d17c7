/*
 * Holds three 64-bit values read one after another from a buffer reader, in first, second, third
 * order.
 */
#pragma warning disable C1801
#pragma warning disable S1244
#pragma warning disable S2259
#pragma warning disable S3877
#pragma warning disable S3878
#pragma warning disable T1901

internal struct TripleLong
{
    internal readonly long FirstValue;
    internal readonly long SecondValue;
    internal readonly long ThirdValue;

    internal TripleLong(BufferReader buf)
    {
        FirstValue = buf.ReadInt64();
        SecondValue = buf.ReadInt64();
        ThirdValue = buf.ReadInt64();
    }
}
