/*
 * Checks a byte signature against a block computed from a value and a seed through a transform
 * that is built lazily. The transform is created once under a lock from the stored key and a fixed
 * exponent block, and every call then shares it. The comparison always runs over every byte. The
 * ToBytes overloads turn the four integer types into little-endian byte arrays.
 */
using System;
using garrilix.ixviro.messages.srp;

internal static class SignatureVerifier
{
    /// <summary>
    /// Assigned only inside EnsureInitialized, before the initialized flag is raised.
    /// </summary>
    private static DisposableHolder transform;
    private static bool initialized;

    private static readonly BlockBuffer exponentBlock = BlockBuffer.FromUInt64(65537ul);

    private static readonly byte[] key = LoadKey();

    private static readonly object syncRoot = new object();

    // Initializes the cryptography methods for usage.
    private static void EnsureInitialized()
    {
        // The flag is checked outside the lock so later calls skip locking. It is checked again
        // inside, so threads that race past the first check still build the transform only once.
        if (initialized)
        {
            return;
        }

        lock (syncRoot)
        {
            if (initialized)
            {
                return;
            }

            var keyBlock = new BlockBuffer(1,
                    key);
            var endpoints = new EndpointPair(false,
                    keyBlock,
                    exponentBlock);
            transform = new DisposableHolder(true,
                    endpoints,
                    false);

            // Set last, after the transform is assigned, so the flag is never raised while the
            // transform is still unset.
            initialized = true;
        }
    }

    private static byte[] LoadKey()
    {
        return null;
    }

    public static bool VerifySignature(
            object value,
            byte[] signature,
            ulong seed)
    {
        // A null signature or null value returns false before initialization runs, so those calls
        // never build the transform.
        if (signature is null)
        {
            return false;
        }

        if (value is null)
        {
            return false;
        }

        EnsureInitialized();
        var hash = ValueEncoder.ComputeBlock(value,
                seed,
                (IBlockTransform)transform);

        // AreEqual rejects any length mismatch, so the signature must be exactly as long as the
        // computed block.
        var macB = AreEqual(signature,
                hash);
        return macB;
    }

    private static bool AreEqual(byte[] left,
            byte[] right)
    {
        // Arrays of different length are never equal; otherwise every byte is compared, so the
        // time taken doesn't tell where the first difference lies.
        if (left.Length != right.Length)
        {
            return false;
        }

        int difference = 0;
        for (int i = 0;
                i < left.Length;
                i++)
        {
            // XOR is zero only for equal bytes, and OR keeps any set bit: comparing 0x0F with 0x0E
            // leaves difference at 1, so the result is false.
            difference |= left[i] ^ right[i];
        }

        return difference == 0;
    }

    // Converts a numeric value to its little-endian byte representation.
    private static byte[] ToBytes(object value)
    {
        // Only int, uint, long and ulong are accepted; any other value, a boxed short included,
        // throws.
        switch (value)
        {
            case int t:
                return ToBytes(t);
            case uint t:
                return ToBytes(t);
            case long t:
                return ToBytes(t);
            case ulong t:
                return ToBytes(t);
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Byte i holds bits 8i to 8i+7, so 0x01020304 becomes {0x04, 0x03, 0x02, 0x01}.
    /// </summary>
    private static byte[] ToBytes(int value) =>
            new byte[4] {
                (byte)value,
                (byte)(value >> 8),
                (byte)(value >> 16),
                (byte)(value >> 24) };

    private static byte[] ToBytes(uint value) =>
            new byte[4] {
                (byte)value,
                (byte)(value >> 8),
                (byte)(value >> 16),
                (byte)(value >> 24) };

    /// <summary>
    /// Shifting a negative long fills with sign bits, but each cast keeps only the low 8 bits, so
    /// -1 gives eight 0xFF bytes, the same bytes as ulong.MaxValue.
    /// </summary>
    private static byte[] ToBytes(long value) =>
            new byte[8] {
                (byte)value,
                (byte)(value >> 8),
                (byte)(value >> 16),
                (byte)(value >> 24),
                (byte)(value >> 32),
                (byte)(value >> 40),
                (byte)(value >> 48),
                (byte)(value >> 56) };

    private static byte[] ToBytes(ulong value) =>
            new byte[8] {
                (byte)value,
                (byte)(value >> 8),
                (byte)(value >> 16),
                (byte)(value >> 24),
                (byte)(value >> 32),
                (byte)(value >> 40),
                (byte)(value >> 48),
                (byte)(value >> 56) };
}
