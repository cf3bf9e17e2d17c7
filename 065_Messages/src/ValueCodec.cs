/*
 * Forms an abstract base for fixed-width integer property codecs that may have a pad value marking
 * an unallocated property. The constructor reads a pad record index after the base metadata; zero
 * means no pad value exists. SetPropertyValue writes the pad value for null, and otherwise passes
 * the input to the subclass's ConvertToRangedValue with the bit count of the current block. On the
 * read side, IsDefaultValue recognises the pad value, and ConvertForType narrows a decoded long to
 * the requested CLR type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Ace;

internal abstract class ValueCodec : CodecBase
{
  /// <summary>
  /// Index of the metadata record holding the pad value. Zero means this property has no pad value.
  /// </summary>
  private readonly int padIndex;

  protected abstract long ConvertToRangedValue(
    int dlen,
    object value);

  protected ValueCodec(MetadataReader reg, EncodedPacket blocks, BufferReader bp)
    : base(reg, blocks)
  {
    int pad = bp.ReadIndex();
    padIndex = pad;
  }

  internal void WriteDescription(AttributeMap bp)
  {
    bp.WithFlag(padIndex != 0 ? StringTable.GetString(126762623) : StringTable.GetString(126761023));
  }

  internal override PropertyStatus GetStatus(
    BufferReader bp,
    int dlen)
  {
    // -1 bits means the property has no storage. Any other count must lie between 1 and 64.
    int bits = GetBitCount(bp);
    if (bits == -1)
    {
      return PropertyStatus.NotSet;
    }
    if (bits < 1 || bits > 64)
    {
      throw new InternalErrorException(9571072);
    }
    return PropertyStatus.Set;
  }

  /// <inheritdoc />
  internal override void SetPropertyValue(
    BufferReader bp,
    int dlen,
    object value)
  {
    if (value == null)
    {
      // Null can only be stored when a pad value exists. Otherwise it is rejected as out of range.
      if (padIndex == 0)
      {
        throw new ArgumentOutOfRangeException(StringTable.GetString(126762498), null, ErrorMessages2.DefaultIndexMessage());
      }
      WriteValue(bp, dlen, PropertyRegistry.GetRecordView(padIndex).ToInt64());
      return;
    }

    // The bit count comes from the block rather than from dlen, and that count is what limits the
    // encoded range.
    WriteValue(bp, dlen, ConvertToRangedValue(GetBitCount(bp.GetBlock()), value));
  }

  /// <summary>
  /// Converts the value to an object after a GET operation.
  /// </summary>
  /// <param name="value">
  /// the value
  /// </param>
  /// <param name="type">
  /// the type of the value
  /// </param>
  /// <returns>
  /// <paramref name="value"/> as an object
  /// </returns>
  protected static object ConvertForType(
    long value,
    object type)
  {
    // Try common values first.
    if (type == null || type == typeof(long) || type == typeof(long?))
    {
      return value;
    }

    // For a generic target, the value is boxed as the smallest of byte, short or int that holds
    // it, and as long otherwise. For example, 200 becomes byte, and both -5 and 300 become short.
    if (type == typeof(ValueType) || type == typeof(Nullable))
    {
      if (value >= byte.MinValue && value <= byte.MaxValue)
      {
        return (byte)value;
      }
      if (value >= short.MinValue && value <= short.MaxValue)
      {
        return (short)value;
      }
      if (value >= int.MinValue && value <= int.MaxValue)
      {
        return (int)value;
      }
      return value;
    }

    if (type == typeof(byte) || type == typeof(byte?))
    {
      // This also accepts any value whose bits above the type's width are zero, which is only 0 to
      // 255 for byte.
      if (value >= byte.MinValue && value <= byte.MaxValue || (value >> 8) == 0)
      {
        return (byte)value;
      }
      throw new ArgumentOutOfRangeException(StringTable.GetString(126762517), value, ErrorMessages2.RangeErrorMessage());
    }

    if (type == typeof(short) || type == typeof(short?))
    {
      // Values from 0 to 65535 also pass and are cast, so 65535 returns -1.
      if (value >= short.MinValue && value <= short.MaxValue || (value >> 16) == 0)
      {
        return (short)value;
      }
      throw new ArgumentOutOfRangeException(StringTable.GetString(126762520), value, ErrorMessages2.RangeErrorMessage());
    }

    if (type == typeof(int) || type == typeof(int?))
    {
      // Values from 0 to 4294967295 also pass and are cast, so 4294967295 returns -1.
      if (value >= int.MinValue && value <= int.MaxValue || (value >> 32) == 0)
      {
        return (int)value;
      }
      throw new ArgumentOutOfRangeException(StringTable.GetString(126762531), value, ErrorMessages2.RangeErrorMessage());
    }

    if (type == typeof(bool) || type == typeof(bool?))
    {
      // Only 0 and 1 map to a boolean. Any other value is rejected.
      switch (value)
      {
        case 0L:
          return false;

        case 1L:
          return true;

        default:
          throw new ArgumentOutOfRangeException(StringTable.GetString(126762550), value, ErrorMessages2.RangeErrorMessage());
      }
    }

    throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString(126762553));
  }

  /// <summary>
  /// Returns a value indicating whether a value is the PAD (unallocated) value.
  /// </summary>
  /// <param name="value">
  /// the value
  /// </param>
  /// <returns>
  /// a value indicating whether <paramref name="value"/> is the PAD (unallocated) value
  /// </returns>
  protected bool IsDefaultValue(long value)
  {
    // Always false when there is no pad record. Otherwise the pad value is reread from its record
    // on each call.
    return padIndex != 0 && value == PropertyRegistry.GetRecordView(padIndex).ToInt64();
  }
}
