/*
 * Exposes one digit-like field packed inside a raw integer. The value is raw divided by divisor,
 * modulo modulus, and setting it keeps the parts below and above that field.
 */
#pragma warning disable C1801
#pragma warning disable T1901
#pragma warning disable VSTHRD103

internal sealed class ModularPropertyAccessor : IntervalAccessorBase
{
    private readonly long divisor;
    private readonly long modulus;

    internal ModularPropertyAccessor(MetadataReader db, EncodedPacket typeId, BufferReader buf)
        : base(db, typeId, buf)
    {
        divisor = buf.ReadInt64();
        modulus = buf.ReadInt64();
    }

    protected override long GetModularValue(BufferReader strm, int ct)
    {
        return ReadRaw(strm, ct) / divisor % modulus;
    }

    protected override void SetModularValue(BufferReader strm, int ct, long val)
    {
        long raw = ReadRaw(strm.Clone(), ct);
        long low = raw % divisor;
        long high = raw / divisor;
        // Example: with divisor 10, modulus 100 and raw 12345, the value reads as 34. Setting 7
        // gives (1234 - 34 + 7) * 10 + 5 = 12075.
        WriteRaw(strm, ct, (high - high % modulus + val) * divisor + low);
    }
}
