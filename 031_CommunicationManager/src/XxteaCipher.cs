/*
 * Encrypts a byte range in place with XXTEA. The bytes are read as little-endian 32-bit words and
 * the key as up to four words. The words are mixed over 6 + 52/n rounds and the result is written
 * back over the same range.
 */
using System;

internal static class XxteaCipher
{
	private static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k) => ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[p & 3 ^ e] ^ z));

	public static void Encrypt(byte[] array, int offset, int count, byte[] key)
	{
		// An empty array returns before any check, even with a null key.
		if (array.Length == 0) return;

		// count must fit in the array, be a multiple of 4 and be at least 8, so there are at least
		// two words; count 12 gives three.
		if ((offset + count > array.Length) | (count % 4 != 0) | (count < 8))
			throw new ArgumentException(StringLookup.GetString(282943220));
		if (key == null || key.Length > 16)
			throw new ArgumentNullException(StringLookup.GetString(282943225));

		uint[] uintArray = new uint[count / 4];
		ToUInt32Array(array, offset, count, uintArray, 0);
		uint[] uintKey = new uint[4];
		// Only whole key words are read and the rest stay zero; a 10-byte key fills words 0 and 1.
		ToUInt32Array(key, 0, key.Length - key.Length % 4, uintKey, 0);
		Encrypt(uintArray, uintKey);
		ToByteArray(uintArray, 0, uintArray.Length, array, offset);

	}

	private static void Encrypt(uint[] uintArray, uint[] key)
	{
		int arrayLength = uintArray.Length - 1;
		if (arrayLength < 1) return;

		const uint delta = 0x9E3779B9;//sqrt(5) - 1 * 2^(31) <===> sqrt(5) - 1 * 2147483648
		uint sum = 0;
		uint e, y, z = uintArray[arrayLength];
		// For n words the round count is 6 + 52/n: n = 2 gives 32 rounds, n = 13 gives 10.
		for (uint cycles = (uint)(6 + 52 / (arrayLength + 1)); 0 < cycles--;)
		{
			sum += delta;
			e = (sum >> 2 & 3);
			int idx;
			for (idx = 0; idx < arrayLength; idx++)
			{
				y = uintArray[idx + 1];
				z = uintArray[idx] += MX(sum, y, z, idx, e, key);
			}

			// The last word wraps around to use word 0 as its neighbour, with idx equal to
			// arrayLength for its key index.
			y = uintArray[0];
			z = uintArray[arrayLength] += MX(sum, y, z, idx, e, key);
		}
	}

	private static uint[] ToUInt32Array(byte[] byteArray, int offset, int count, uint[] outputArray, int outputOffset)
	{
		if (offset + count > byteArray.Length)
			throw new ArgumentException();
		int outputSize = count / 4;
		if (outputOffset + outputSize > outputArray.Length)
			throw new ArgumentException();

		for (int i = offset + count, j = offset; j < i; j += 4)
			outputArray[outputOffset + (j - offset) / 4] =
					(uint)byteArray[j] | (uint)(byteArray[j + 1] << 8) |
					(uint)(byteArray[j + 2] << 16) | (uint)(byteArray[j + 3] << 24);
		return outputArray;
	}

	private static void ToByteArray(uint[] input, int inputOffset, int intLength, byte[] output, int outputOffset)
	{
		if (inputOffset + intLength > input.Length)
			throw new ArgumentException();
		int byteCount = intLength * 4;
		if (outputOffset + byteCount > output.Length)
			throw new ArgumentException();

		for (int i = outputOffset + byteCount, j = outputOffset; j < i; j += 4)
		{
			uint currVal = input[(j - outputOffset) / 4 + inputOffset];
			output[j] = unchecked((byte)currVal);
			output[j + 1] = unchecked((byte)(currVal >> 8));
			output[j + 2] = unchecked((byte)(currVal >> 16));
			output[j + 3] = unchecked((byte)(currVal >> 24));
		}
	}
}
