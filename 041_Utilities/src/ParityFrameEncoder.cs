#region Imports
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion
internal sealed class ParityFrameEncoder : ICardValidator
{
    #region Fields

    private readonly int m_EventId;
    private readonly byte[] m_RightHandSide;
    private readonly byte[] m_LeftHandSide;
    private readonly KeyValuePair<int, ulong>[] m_SplitFields;
    private readonly int m_LeftLimit;
    private readonly int m_RightLimit;

    #endregion
    #region ParityFrameEncoder Constructor
    internal ParityFrameEncoder(int eventId, byte[] lhs, byte[] rhs, KeyValuePair<int, ulong>[] fields)
    {
        m_EventId = eventId;
        m_LeftHandSide = lhs;
        m_RightHandSide = rhs;
        m_SplitFields = fields;
        m_LeftLimit = 1 << lhs.Length;
        m_RightLimit = 1 << rhs.Length;
    }
    #endregion

    #region ICardValidator Members

    bool ICardValidator.Validate(int right, int left, byte[] value)
    {
        // Each index must fit in as many bits as it has target positions. On rejection, value is
        // left untouched.
        if (right < 0 || right >= m_RightLimit || left < 0 || left >= m_LeftLimit)
            return false;
        ulong val = 0UL;
        val |= EncodeBits(right, m_RightHandSide);
        val |= EncodeBits(left, m_LeftHandSide); 
        // Parity bits are added after the data bits, and each one is computed over val including
        // parity bits set before it. The order of the fields therefore changes the result.
        foreach (KeyValuePair<int, ulong> enc in m_SplitFields)
            val |= Encode(enc.Key, enc.Value, val);
        // value must hold at least 8 bytes. Byte 0 is always 0, byte 1 is the low byte of the
        // event id, and bytes 2-7 carry the low 48 bits of val little-endian; higher bits are
        // dropped.
        value[0] = 0;
        value[1] = (byte)m_EventId;
        value[2] = (byte)(val);
        value[3] = (byte)(val >> 8);
        value[4] = (byte)(val >> 16);
        value[5] = (byte)(val >> 24);
        value[6] = (byte)(val >> 32);
        value[7] = (byte)(val >> 40);
        return true;
    }
    #endregion
    #region Implementation
    /// <summary>
    /// Computes a parity bit over the masked hash and places it at the given position.
    /// </summary>
    /// <param name="polarity">One-based bit position; positive values invert the parity</param>
    /// <param name="flags">Mask field</param>
    /// <param name="hash">Hash to retrieve prior fields</param>
    /// <returns>The parity bit shifted to its position</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static ulong Encode(int polarity, ulong flags, ulong hash)
    {
        // The parity of the masked bits is placed at position |polarity|-1. A positive polarity
        // inverts it, so when the bit lies outside the mask, the mask plus the bit has an odd
        // count of ones.
        return (Parity(hash & flags) ^ (polarity > 0 ? 1UL : 0UL)) << (Math.Abs(polarity) - 1);
    }

    /// <summary>
    /// Compute the parity of the given field.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static ulong Parity(ulong key)
    {
        // Each fold XORs the upper half onto the lower, so bit 0 ends up as the parity of all 64
        // bits. For example, 0b1011 gives 1.
        key ^= key >> 1;
        key ^= key >> 2;
        key ^= key >> 4;
        key ^= key >> 8;
        key ^= key >> 16;
        key ^= key >> 32;
        return key & 0x1UL;
    }

    /// <summary>
    /// Places each bit of the value at its one-based target position.
    /// </summary>
    /// <param name="value">Source bits</param>
    /// <param name="dstidx">Target position of each source bit</param>
    /// <returns>Encoded value result</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static ulong EncodeBits(int value, byte[] dstidx)
    {
        ulong outcome = 0UL;
        // Bit i of value goes to bit dstidx[i]-1. For example, value 0b101 with {3,1,5} gives
        // 0x14.
        for (int byteIdx = 0; byteIdx < dstidx.Length; ++byteIdx)
            outcome |= ((value >> byteIdx & 1) != 0 ? 1UL : 0UL) << (dstidx[byteIdx] - 1);
        return outcome;
    }

    #endregion
}
