/*
 * Reads and writes whole-number date properties stored in a fixed number of bits, using an
 * IntegerEncoding and optional inclusive bounds. The constructor reads the encoding kind and, when
 * hasRange is set, a minimum and maximum from metadata records. Describe reports the usable range
 * after narrowing it to what the bit width allows. GetStatus and GetValue decode a raw value and
 * check it against the bounds. ConvertToRangedValue runs the reverse path: it parses,
 * bounds-checks and encodes a value for ValueCodec.SetPropertyValue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Ace;

internal sealed class DateType : ValueCodec
{
  private readonly IntegerEncoding encoding;
  /// <summary>
  /// Inclusive bounds from metadata records. Null means the encoding's own limit for the current
  /// bit width applies instead.
  /// </summary>
  private readonly long? minimum;
  private readonly long? maximum;

  internal DateType(MetadataReader reg, EncodedPacket blocks, BufferReader bp, bool hasRange)
    : base(reg, blocks, bp)
  {
    encoding = IntegerEncoding.GetKind(bp.ReadIndex());

    // The minimum index is read before the maximum index, so that order must match the stream. A
    // negative index leaves that bound unset. If both bounds are set and the minimum is larger,
    // for example 10 and 5, construction fails.
    if (hasRange)
    {
      int index = bp.ReadIndex();
      if (index >= 0)
      {
        minimum = new long?(reg.GetRecordView(index).ToInt64());
      }
      index = bp.ReadIndex();
      if (index >= 0)
      {
        maximum = new long?(reg.GetRecordView(index).ToInt64());
      }
      long? lower = minimum;
      long? upper = maximum;
      long lowerValue = lower.GetValueOrDefault();
      if (lower.HasValue & upper.HasValue && lowerValue > upper.GetValueOrDefault())
      {
        throw new InternalErrorException(9704960);
      }
    }
  }

  /// <inheritdoc />
  internal override void Describe(AttributeMap bp, BufferReader reader)
  {
    bp.WithLabel(StringTable.GetString(126762796));
    WriteDescription(bp);
    int bitCount = GetBitCount(reader);
    // Declared bounds may only narrow the encoding's range, never widen it. For example, if
    // GetMinimum gives 0 and GetMask gives 255 with only maximum 100 declared, the header becomes
    // "0:100". A declared minimum below 0 would throw.
    long m = encoding.GetMinimum(bitCount);
    if (minimum.HasValue && minimum.GetValueOrDefault() < m)
    {
      throw new InternalErrorException(9704961);
    }
    if (minimum.HasValue && minimum.GetValueOrDefault() > m)
    {
      m = minimum.Value;
    }
    long num = encoding.GetMask(bitCount);
    if (maximum.HasValue && maximum.GetValueOrDefault() > num)
    {
      throw new InternalErrorException(9704962);
    }
    if (maximum.HasValue && maximum.GetValueOrDefault() < num)
    {
      num = maximum.Value;
    }
    bp.WithHeader(new StringBuilder().Append(m).Append(':').Append(num).ToString());
  }

  /// <inheritdoc />
  internal override PropertyStatus GetStatus(BufferReader bp, int dlen)
  {
    int bits = GetBitCount(bp.GetBlock());
    if (bits == -1)
    {
      return PropertyStatus.NotSet;
    }
    if (bits < 1 || bits > 64)
    {
      throw new InternalErrorException(9570830);
    }
    // The pad test uses the raw stored value, while the range test uses the value after WithBits.
    // A pad value therefore always reports Set, even when it lies outside the bounds.
    long num = ReadValue(bp, dlen);
    long value = encoding.WithBits(bits, num);
    return !IsDefaultValue(num) && (value < minimum.GetValueOrDefault() && minimum.HasValue || value > maximum.GetValueOrDefault() && maximum.HasValue) ? PropertyStatus.OutOfRange : PropertyStatus.Set;
  }

  /// <inheritdoc />
  internal override object GetValue(BufferReader bp, int dlen, object type)
  {
    int blockNumber = GetBitCount(bp.GetBlock());
    long num = ReadValue(bp, dlen);
    // A stored pad value reads back as null before any range check or type conversion.
    if (IsDefaultValue(num))
    {
      return null;
    }
    num = encoding.WithBits(blockNumber, num);
    if (num < minimum.GetValueOrDefault() && minimum.HasValue || num > maximum.GetValueOrDefault() && maximum.HasValue)
    {
      throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.OutOfBoundsFormat(), num));
    }
    // A string target gets plain base-10 digits. Every other target goes through ConvertForType,
    // which may narrow the value or reject it.
    if (type == typeof(string))
    {
      return Convert.ToString(num, 10);
    }
    return ConvertForType(num, type);
  }

  /// <inheritdoc />
  protected override long ConvertToRangedValue(int dlen,
    object value)
  {
    long parsed = ParseValue(value);
    // A missing bound falls back to the encoding's limit for dlen. For example, with maximum 100
    // and no minimum, 150 throws, and 50 is passed to Encode.
    long lowest = minimum ?? encoding.GetMinimum(dlen);
    long highest = maximum ?? encoding.GetMask(dlen);
    if (parsed < lowest || parsed > highest)
    {
      throw new ArgumentOutOfRangeException(StringTable.GetString(126762711), value, ErrorMessages2.RangeErrorMessage());
    }
    return encoding.Encode(dlen, parsed);
  }

  private static long ParseValue(object value)
  {
    // Any value type goes through Convert.ToInt64 with the invariant culture. A double such as 3.7
    // becomes 4. Strings must be plain integer text.
    if (value is ValueType)
    {
      return Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }
    if (value is string text)
    {
      return long.Parse(text, CultureInfo.InvariantCulture);
    }
    throw new ArgumentException(ErrorMessages2.UnsupportedTypeMessage(), StringTable.GetString(126762714));
  }
}
