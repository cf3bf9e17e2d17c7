/*
 * Computes a table-driven, reflected CRC over a polynomial chosen by the caller. BuildTable
 * returns a 258-entry array: 256 lookup entries, then the mask at index 256 and the polynomial at
 * 257. The mask has every bit set from the polynomial's top set bit downward. Tables are shared
 * through a static cache of weak references keyed by polynomial, which is replaced by
 * compare-and-swap instead of being locked. Instance methods use the table built in the
 * constructor, while the static ComputeHash fetches or builds one on each call.
 */
using System;

using Ace;

internal struct Crc32 {
	private readonly uint[] table;

	public Crc32(int bytes) {
		if (bytes == 0) throw new ArgumentException(ErrorMessages.pv(), StringTable.we(126759055));

		table = BuildTable((uint)bytes);
	}

	/// <summary>
	/// The register starts as the all-ones mask, e.g. polynomial 0x8408 gives 0xFFFF.
	/// </summary>
	public int GetInitialValue() {
		// mask[256]
		return (int)table[256];
	}

	public static int ComputeHash(int initial, byte[] buffer) {
		return ComputeHash(initial, buffer, 0, buffer.Length);
	}

	public static int ComputeHash(int initial, byte[] buffer, int offset, int count) {
		if (initial == 0) throw new ArgumentException(ErrorMessages.pv(), StringTable.we(126759058));

		uint[] table = BuildTable((uint)initial);
		// mask[256]
		uint from = table[256];

		while (count-- > 0) from = table[(from ^ buffer[offset++]) & 0xFF] ^ (from >> 8);

		return (int)from;
	}

	public int UpdateByte(int crc, byte value) {
		// The uint cast makes the right shift logical, so a negative crc does not drag its sign
		// bit into the top.
		return (int)table[(crc ^ value) & 0xFF] ^ (int)((uint)crc >> 8);
	}

	public int Update(int crc, byte[] buffer) {
		return Update(crc, buffer, 0, buffer.Length);
	}

	public int Update(int crc, byte[] buffer, int offset, int count) {
		while (count-- > 0) crc = (int)table[(crc ^ buffer[offset++]) & 0xFF] ^ (int)((uint)crc >> 8);

		return crc;
	}

	public int Reflect(int value) {
		uint bits = (uint)value;

		// mask[256]
		uint mask = table[256];
		// mask[257]
		uint polynomial = table[257];
		// Isolates the mask's highest bit, e.g. 0xFFFF ^ 0x7FFF = 0x8000, and the loop runs once
		// per bit of the mask's width.
		uint topBit = mask ^ (mask >> 1);

		for (uint bit = topBit; bit != 0; bit >>= 1) {
			if ((bits & topBit) != 0) bits = ((bits ^ polynomial) << 1) + 1;
			else bits <<= 1;
		}

		// The shifted result is inverted within the mask's width.
		bits ^= mask;

		return (int)bits;
	}

	private static System.Collections.Generic.Dictionary<uint, System.WeakReference> tableCache = new System.Collections.Generic.Dictionary<uint, System.WeakReference>();

	private static uint[] BuildTable(uint input) {
		System.Collections.Generic.Dictionary<uint, System.WeakReference> locals;
		System.Collections.Generic.Dictionary<uint, System.WeakReference> attempts;
		System.WeakReference reference;
		System.WeakReference created;

		// A cached table that has not been collected is reused without rebuilding.
		if (tableCache.TryGetValue(input, out reference)) {
			uint[] result = reference.Target as uint[];

			if (result != null) return result;
		}

		// mask[256] holds the mask, mask[257] the polynomial
		uint[] mask = new uint[258];

		// Each byte value is shifted right eight times, and the polynomial is XORed in whenever
		// the bit shifted out is 1.
		for (uint i = 0; i <= 0xFF; i++) {
			uint j = i & 0xFF;

			for (int k = 0; k < 8; k++) {
				uint t = j;

				j >>= 1;

				if ((t & 1) != 0) j ^= input;
			}

			mask[i] = j;
		}

		mask[257] = input;

		{
			uint j = input;

			// ORing in shifted copies fills every bit below the highest set bit, e.g. 0x8408
			// becomes 0xFFFF.
			j |= (j >> 1);
			j |= (j >> 2);
			j |= (j >> 4);
			j |= (j >> 8);
			j |= (j >> 16);

			mask[256] = j;
		}

		// Install the result
		created = new System.WeakReference(mask);
		locals = tableCache;

		// Copies the current dictionary plus the new entry, dropping collected entries, and
		// publishes the copy only if no other thread swapped the dictionary meanwhile. Otherwise
		// it retries against the winner, which may already hold this polynomial. A published
		// dictionary is never changed afterwards, so the lookup at the top needs no lock.
		for (;;) {
			if (locals.TryGetValue(input, out reference)) {
				uint[] result = reference.Target as uint[];

				if (result != null) return result;
			}

			// Duplicate it
			attempts = new System.Collections.Generic.Dictionary<uint, System.WeakReference>();
			attempts.Add(input, created);

			foreach (var item in locals) {
				reference = item.Value;

				if (reference.Target != null) attempts.Add(item.Key, reference);
			}

			// Publish the value
			attempts = System.Threading.Interlocked.CompareExchange(ref tableCache, attempts, locals);

			if (attempts == locals) return mask;

			locals = attempts;
		}
	}
}
