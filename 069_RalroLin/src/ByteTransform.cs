/*
 * Encrypts a byte range in place with a key of at most 16 bytes. EncryptData checks its arguments
 * and packs the data and key into little-endian 32-bit words with ToUInt32Array. Encrypt then runs
 * its rounds, updating each word through Mix, and ToByteArray writes the words back over the same
 * range.
 */
using System;

internal static class ByteTransform
{
    /// <summary>
    /// Added to the running sum each round; bits 2 and 3 of the sum choose the key selector.
    /// </summary>
    private const uint Delta = 0x9E3779B9U;

    private static uint Mix(uint sum, uint next, uint previous, int position,
                            uint selector, uint[] key)
    {
        // Because + binds tighter than ^, this XORs two sums: one built from shifts of the
        // neighbouring words, the other from the sum and a key word, each mixed with a neighbour.
        // The key index always stays in 0..3.
        return ((previous >> 5) ^ (next << 2)) + ((next >> 3) ^ (previous << 4)) ^
               (sum ^ next) + (key[(position & 3) ^ (int)selector] ^ previous);
    }

    public static void EncryptData(byte[] bytes, int offset,
                                   int length, byte[] key)
    {
        if (bytes == null || bytes.Length == 0)
        {
            return;
        }

        // At least two words are needed: length 12 gives three words, while length 6 throws.
        if (offset + length > bytes.Length || length % 4 != 0 || length < 8)
        {
            throw new ArgumentException(StringLookup.ResolveString(-1350919169));
        }

        if (key == null || key.Length > 16)
        {
            throw new ArgumentNullException(StringLookup.ResolveString(-1350919182));
        }

        uint[] values = new uint[length / 4];
        ToUInt32Array(bytes, offset, length, values, 0);
        uint[] keyValues = new uint[4];
        // Only whole 4-byte groups of the key are read: a 10-byte key fills keyValues[0] and [1],
        // drops its last 2 bytes and leaves words 2 and 3 at zero.
        ToUInt32Array(key, 0, key.Length - key.Length % 4, keyValues, 0);
        Encrypt(values, keyValues);
        ToByteArray(values, 0, values.Length, bytes, offset);
    }

    private static void Encrypt(uint[] values, uint[] key)
    {
        int last = values.Length - 1;
        if (last < 1)
        {
            return;
        }

        // The first word's predecessor wraps round to the last word.
        uint previous = values[last];
        uint sum = 0U;
        // Fewer words get more rounds: 2 words give 6 + 26 = 32 rounds, and 4 words give 6 + 13 =
        // 19.
        int rounds = 6 + 52 / (last + 1);
        while (0 < rounds--)
        {
            sum += Delta;
            uint selector = (sum >> 2) & 3U;
            int position;
            uint next;
            for (position = 0; position < last; position++)
            {
                next = values[position + 1];
                values[position] += Mix(sum, next, previous, position, selector, key);
                previous = values[position];
            }

            // Position now equals last, and the last word's successor wraps round to values[0].
            next = values[0];
            values[last] += Mix(sum, next, previous, position, selector, key);
            previous = values[last];
        }
    }

    private static uint[] ToUInt32Array(byte[] bytes,
                                        int offset, int length,
                                        uint[] result, int index)
    {
        if (offset + length > bytes.Length)
        {
            throw new ArgumentException();
        }

        int count = length / 4;
        if (index + count > result.Length)
        {
            throw new ArgumentException();
        }

        int end = offset + length;
        for (int position = offset; position < end; position += 4)
        {
            // Little-endian: bytes 01 02 03 04 become 0x04030201.
            result[index + (position - offset) / 4] =
                bytes[position] |
                (uint)bytes[position + 1] << 8 |
                (uint)bytes[position + 2] << 16 |
                (uint)bytes[position + 3] << 24;
        }

        return result;
    }

    private static void ToByteArray(uint[] source,
                                    int index,
                                    int length,
                                    byte[] result,
                                    int offset)
    {
        if (index + length > source.Length)
        {
            throw new ArgumentException();
        }

        int count = length * 4;
        if (offset + count > result.Length)
        {
            throw new ArgumentException();
        }

        int end = offset + count;
        for (int position = offset; position < end; position += 4)
        {
            uint value = source[(position - offset) / 4 + index];
            result[position] = (byte)value;
            result[position + 1] = (byte)(value >> 8);
            result[position + 2] = (byte)(value >> 16);
            result[position + 3] = (byte)(value >> 24);
        }
    }
}
