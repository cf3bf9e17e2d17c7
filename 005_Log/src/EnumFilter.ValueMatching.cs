/*
 * Declares a reset contract and a readiness/value/apply contract, a fixed sequence of three-string
 * catalog entries, and two lazy lookups. Each lookup maps text to the integer values of an enum
 * type's members, either by whole name or by substring, ignoring case under the current culture.
 */
using System;
using System.Collections.Generic;

internal interface IResettable
{
    void Reset();
}

internal interface IValueHolder
{
    bool IsReady();
    object Value();
    void Apply();
}

internal static partial class EventTextCatalog
{
    private sealed partial class ImageEntry
    {
        /// <summary>
        /// Yields eight entries in a fixed order. Each entry's three strings come from
        /// StringDecryptor.Decrypt only when that entry is requested.
        /// </summary>
        internal static IEnumerable<ImageEntry> RecordEnumerator()
        {
            yield return new ImageEntry(StringDecryptor.Decrypt(-381008080), StringDecryptor.Decrypt(-381008092), StringDecryptor.Decrypt(-381008098));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381008012), StringDecryptor.Decrypt(-381008001), StringDecryptor.Decrypt(-381008021));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381008064), StringDecryptor.Decrypt(-381008092), StringDecryptor.Decrypt(-381007946));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381007954), StringDecryptor.Decrypt(-381008001), StringDecryptor.Decrypt(-381007981));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381007990), StringDecryptor.Decrypt(-381007900), StringDecryptor.Decrypt(-381007918));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381007926), StringDecryptor.Decrypt(-381008322), StringDecryptor.Decrypt(-381008363));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381008381), StringDecryptor.Decrypt(-381008271), StringDecryptor.Decrypt(-381008280));
            yield return new ImageEntry(StringDecryptor.Decrypt(-381008320), StringDecryptor.Decrypt(-381008202), StringDecryptor.Decrypt(-381008211));
        }
    }
}

internal sealed partial class EnumFilter
{
    /// <summary>
    /// An empty name matches nothing, because member names are never empty. Convert.ToInt32 throws
    /// OverflowException for a member outside the int range, such as a ulong value of 5000000000.
    /// </summary>
    private static IEnumerable<int> ExactEnumValues(Type enumType, string name)
    {
        foreach (object value in Enum.GetValues(enumType))
        {
            string valueName = Enum.GetName(enumType, value).Trim();
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, valueName))
            {
                yield return Convert.ToInt32(value);
            }
        }
    }

    /// <summary>
    /// An empty text yields every member, since IndexOf returns 0 for it. A null text throws
    /// ArgumentNullException once iteration starts.
    /// </summary>
    private static IEnumerable<int> ContainsEnumValues(Type enumType, string text)
    {
        foreach (object value in Enum.GetValues(enumType))
        {
            if (Enum.GetName(enumType, value).Trim().IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                yield return Convert.ToInt32(value);
            }
        }
    }
}
