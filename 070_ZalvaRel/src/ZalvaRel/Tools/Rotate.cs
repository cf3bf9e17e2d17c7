using System;

namespace ZalvaRel.Tools
{
    /// <summary>
    /// The <see cref="Rotate"/> class allows bit rotation of signed and unsigned 8-bit, 16-bit, 32-bit and 64-bit
    /// values.
    /// </summary>
    /// <remarks>
    /// This class is an integral part of the ZalvaRel.
    /// </remarks>
    public static class Rotate
    {
        #region Methods (Left)

        /// <summary>
        /// Rotates a signed 8-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static sbyte Left(sbyte value, int bits)
        {
            // The sbyte is reinterpreted as a byte first, so the value reaches the helper as 0 to
            // 255 with no sign extension into the upper 24 bits, and the rotation wraps within 8
            // bits only. For example, -128 (0x80) rotated left by 1 gives 1.
            return (sbyte)rotateLeft((byte)value, bits, 8);
        }

        /// <summary>
        /// Rotates a signed 16-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        public static short Left(short value, int bits)
        {
            // Casting through ushort keeps the 16 significant bits and drops the sign extension. A
            // plain widening of a negative short would fill bits 16 to 31 with ones, and those
            // ones would be shifted back into the result.
            return (short)rotateLeft((ushort)value, bits, 16);
        }

        /// <summary>
        /// Rotates a signed 32-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        public static int Left(int value, int bits)
        {
            // The uint cast reinterprets the bits unchanged, so the rotation of a negative int
            // gives the same bit pattern as rotating the unsigned value. For example, -1 stays -1
            // for any bit count.
            return (int)rotateLeft((uint)value, bits, 32);
        }

        /// <summary>
        /// Rotates a signed 64-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        public static long Left(long value, int bits)
        {
            // Delegates to the ulong overload, because the 32-bit helper cannot hold 64 bits.
            return (long)Left((ulong)value, bits);
        }

        /// <summary>
        /// Rotates an unsigned 8-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        public static byte Left(byte value, int bits)
        {
            return (byte)rotateLeft(value, bits, 8);
        }

        /// <summary>
        /// Rotates an unsigned 16-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static ushort Left(ushort value, int bits)
        {
            return (ushort)rotateLeft(value, bits, 16);
        }

        /// <summary>
        /// Rotates an unsigned 32-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static uint Left(uint value, int bits)
        {
            return rotateLeft(value, bits, 32);
        }

        /// <summary>
        /// Rotates an unsigned 64-bit value to the left.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the left.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static ulong Left(ulong value, int bits)
        {
            // A negative count means rotating the other way. Right also sends negative counts back
            // here, so int.MinValue would make the two methods call each other with int.MinValue,
            // because negating it overflows to itself.
            if (bits < 0) return Right(value, -bits);
            // The count is taken modulo 64, so 65 behaves like 1. Without this, C# would mask the
            // shift count itself, and the "64 - bits" term would go wrong.
            bits = bits % 64;
            // A zero count must return early, because "value >> 64" is masked to a shift of 0 and
            // would OR the value with itself instead of rotating by 64.
            if (bits == 0) return value;
            // Operator precedence makes this (value << bits) | (value >> (64 - bits)). For
            // example, 0x8000000000000001 rotated left by 4 gives 0x18.
            return value << bits | value >> 64 - bits;
        }

        #endregion

        #region Methods (Right)

        /// <summary>
        /// Rotates a signed 8-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static sbyte Right(sbyte value, int bits)
        {
            return (sbyte)rotateRight((byte)value, bits, 8);
        }

        /// <summary>
        /// Rotates a signed 16-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        public static short Right(short value, int bits)
        {
            return (short)rotateRight((ushort)value, bits, 16);
        }

        /// <summary>
        /// Rotates a signed 32-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        public static int Right(int value, int bits)
        {
            return (int)rotateRight((uint)value, bits, 32);
        }

        /// <summary>
        /// Rotates a signed 64-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        public static long Right(long value, int bits)
        {
            return (long)Right((ulong)value, bits);
        }

        /// <summary>
        /// Rotates an unsigned 8-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        public static byte Right(byte value, int bits)
        {
            return (byte)rotateRight(value, bits, 8);
        }

        /// <summary>
        /// Rotates an unsigned 16-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static ushort Right(ushort value, int bits)
        {
            return (ushort)rotateRight(value, bits, 16);
        }

        /// <summary>
        /// Rotates an unsigned 32-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static uint Right(uint value, int bits)
        {
            return rotateRight(value, bits, 32);
        }

        /// <summary>
        /// Rotates an unsigned 64-bit value to the right.
        /// </summary>
        /// <param name="value">The value to be rotated.</param>
        /// <param name="bits">The number of bits the value shall be rotated to the right.</param>
        /// <returns>The rotated value.</returns>
        [CLSCompliant(false)]
        public static ulong Right(ulong value, int bits)
        {
            // This mirrors Left. A negative count is turned into a left rotation by the same
            // amount, with the same int.MinValue recursion caveat.
            if (bits < 0) return Left(value, -bits);
            bits = bits % 64;
            if (bits == 0) return value;
            // For example, 1 rotated right by 1 gives 0x8000000000000000.
            return value >> bits | value << 64 - bits;
        }

        #endregion

        #region Methods (Auxiliary)

        /// <summary>
        /// The width is the logical bit size (8, 16 or 32) held in a uint. The callers pass values
        /// that already fit in that width and cast the result back down, which drops any bits that
        /// spill above the width. For example, byte 0x81 rotated left by 1 computes 0x102 | 0x1 =
        /// 0x103, which truncates to 0x03.
        /// </summary>
        private static uint rotateLeft(uint value, int bits, int width)
        {
            if (bits < 0) return rotateRight(value, -bits, width);
            // The reduction is modulo the logical width, not 32, so a byte rotated by 9 behaves
            // like a rotation by 1.
            bits = bits % width;
            // A zero count returns early. For a width of 32, "value >> 32" would be masked to a
            // shift of 0.
            if (bits == 0) return value;
            return value << bits | value >> width - bits;
        }

        /// <summary>
        /// This has the same width contract as rotateLeft. Bits shifted left past the width are cut
        /// off by the caller's narrowing cast.
        /// </summary>
        private static uint rotateRight(uint value, int bits, int width)
        {
            if (bits < 0) return rotateLeft(value, -bits, width);
            bits = bits % width;
            if (bits == 0) return value;
            // For example, a byte 0x01 rotated right by 1 computes 0 | 0x100 << 7 = 0x80 after
            // truncation.
            return value >> bits | value << width - bits;
        }

        #endregion
    }
}
