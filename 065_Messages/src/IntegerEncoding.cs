/*
 * Base of two encoding variants, FalseMode with kind 0 and TrueMode with kind 1. Each variant is
 * held as a single static instance, and GetKind returns it by kind number; any other number
 * throws. The abstract members take a bit length, and the private helpers build bit patterns for
 * it, rejecting lengths outside 1 to 64.
 */
using Ace;

internal abstract partial class IntegerEncoding {
	private int kind;

	internal abstract long GetMinimum(int len);
	internal abstract long GetMask(int len);
	internal abstract long WithBits(int len, long max);
	internal abstract long Encode(int len, long max);

	private IntegerEncoding(int index) {
		kind = index;
	}

	private static readonly IntegerEncoding falseMode = new FalseMode();
	private static readonly IntegerEncoding trueMode = new TrueMode();

	internal static IntegerEncoding GetKind(int index) {
		if (index == falseMode.kind) return falseMode;
		if (index == trueMode.kind) return trueMode;

		throw new InternalErrorException(9569809);
	}

	// ((1 << (len - 1)) - 1)
	private static long MaxSigned(int len) {
		// Integrity
		if (len <= 0 || len > 64) throw new InternalErrorException(9569809);

		// E.g. len 8 gives 127, and len 64 gives long.MaxValue.
		return (1L << (len - 1)) - 1;
	}

	// (1 << (len)) - 1
	private static long FullMask(int len) {
		// Integrity
		if (len <= 0 || len > 64) throw new InternalErrorException(9569811);
		// C# masks a long shift count to six bits, so 1L << 64 would be 1 and the mask would come
		// out as 0.
		if (len == 64) return -1;

		return (1L << (len)) - 1;
	}

	// 1 << (len - 1)
	private static long SignBit(int len) {
		// Integrity
		if (len <= 0 || len > 64) throw new InternalErrorException(9569811);

		// E.g. len 8 gives 128, and len 64 gives long.MinValue.
		return (1L << (len - 1));
	}

	private static bool HasSignBit(int len, long value) {
		if (len <= 0 || len > 64) throw new InternalErrorException(9569810);

		return (value & (1L << (len - 1))) != 0;
	}

	private sealed partial class FalseMode: IntegerEncoding {
		internal FalseMode(): base(0) {}
	}

	private sealed partial class TrueMode: IntegerEncoding {
		internal TrueMode(): base(1) {}
	}
}
