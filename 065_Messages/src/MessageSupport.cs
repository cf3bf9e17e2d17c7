using System;
using System.Globalization;

using Ace;

// Members that the callers in this part call and that no file declares: the two integer encodings,
// the missing resource accessors, the string-table lookups (the decoder StringTable.cs is out of
// the build, its ValueBoxes/ResourceReader halves being missing) and ByteCursor's overflow checks.

internal abstract partial class IntegerEncoding
{
    /// <summary>
    /// Unsigned: 0 .. 2^len - 1, stored as is.
    /// </summary>
    private sealed partial class FalseMode
    {
        internal override long GetMinimum(int len) { return 0; }
        internal override long GetMask(int len) { return len == 64 ? long.MaxValue : FullMask(len); }
        internal override long WithBits(int len, long max) { return max & FullMask(len); }
        internal override long Encode(int len, long max) { return max & FullMask(len); }
    }

    /// <summary>
    /// Two's complement: -2^(len-1) .. 2^(len-1) - 1, sign-extended on read.
    /// </summary>
    private sealed partial class TrueMode
    {
        internal override long GetMinimum(int len) { return -SignBit(len); }
        internal override long GetMask(int len) { return MaxSigned(len); }
        internal override long WithBits(int len, long max) { return HasSignBit(len, max) ? max | ~FullMask(len) : max & FullMask(len); }
        internal override long Encode(int len, long max) { return max & FullMask(len); }
    }
}

/// <summary>
/// Resource accessors the callers name, looked up by their own name as the resource key.
/// </summary>
internal sealed partial class ErrorMessages2
{
    private static string Get(string key) { return GetResourceManager().GetString(key, resourceCulture); }

    internal static string BodyReadFailed() { return Get("BodyReadFailed"); }
    internal static string HeaderReadFailed() { return Get("HeaderReadFailed"); }
    internal static string MessageTypeMismatch() { return Get("MessageTypeMismatch"); }
    internal static string NoMetaData() { return Get("NoMetaData"); }
    internal static string NullEncoding() { return Get("NullEncoding"); }
    internal static string NullMessage() { return Get("NullMessage"); }
    internal static string NullName() { return Get("NullName"); }
    internal static string NullStream() { return Get("NullStream"); }
    internal static string PropertiesNotSupported() { return Get("PropertiesNotSupported"); }
    internal static string UnknownMessage() { return Get("UnknownMessage"); }
    internal static string UnsupportedFormat() { return Get("UnsupportedFormat"); }
    internal static string WrongFactory() { return Get("WrongFactory"); }
    internal static string wy() { return Get("wy"); }
    internal static string wz() { return Get("wz"); }
    internal static string xc() { return Get("xc"); }
    internal static string xh() { return Get("xh"); }
    internal static string xm() { return Get("xm"); }
    internal static string xn() { return Get("xn"); }
    internal static string xo() { return Get("xo"); }
    internal static string xp() { return Get("xp"); }
    internal static string xr() { return Get("xr"); }
    internal static string xs() { return Get("xs"); }
    internal static string xu() { return Get("xu"); }
}

internal static class ErrorMessages
{
    internal static string pv() { return ErrorMessages2.GetResourceManager().GetString("pv", ErrorMessages2.GetCulture()); }
}

/// <summary>
/// Stands in for the string-table decoder: a hidden string is its number as text.
/// </summary>
internal static partial class StringTable
{
    internal static string GetString(int key) { return "#" + key.ToString(CultureInfo.InvariantCulture); }
    internal static string Get(int key) { return GetString(key); }
    internal static string we(int key) { return GetString(key); }
}

internal sealed partial class ByteCursor
{
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// True when one more multiply by 128 would leave the decimal range.
        /// </summary>
        internal bool IsPositiveOverflow(decimal value) { return value > decimal.MaxValue / 128; }
        internal bool IsNegativeOverflow(decimal value) { return value < decimal.MinValue / 128; }
    }
}

/// <summary>
/// Property list of a message with no schema entry: empty.
/// </summary>
internal struct EmptyPropertyCollection : IPropertyInfoCollection
{
    public IPropertyInfo this[string id] {
        get { throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages2.xp(), id), "id"); }
    }

    public System.Collections.Generic.IEnumerator<IPropertyInfo> GetEnumerator()
    {
        yield break;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
