/*
 * Finds the integer values of an enum type whose trimmed member names match a given string, using
 * current-culture case-insensitive comparison. One method needs an exact match and the other a
 * substring, and both yield lazily as the caller enumerates.
 */
using System;

using System.Collections.Generic;



internal sealed partial class EnumNameMatchers

{

    // ******************

    // ENUMERATION LOGIC

    // ******************

    internal static IEnumerable<int> MatchName(Type enumType, string name)

    {

        // Convert.ToInt32 throws OverflowException for any value outside the int range.
        foreach (object val in Enum.GetValues(enumType))

            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, Enum.GetName(enumType, val).Trim()))

                yield return Convert.ToInt32(val);

    }

    /// <summary>
    /// An empty name matches every member, because IndexOf returns 0 for an empty search string.
    /// </summary>
    internal static IEnumerable<int> MatchNameSubstring(Type enumType, string name)

    {

        foreach (object val in Enum.GetValues(enumType))

            if (Enum.GetName(enumType, val).Trim().IndexOf(name, StringComparison.CurrentCultureIgnoreCase) >= 0)

                yield return Convert.ToInt32(val);

    }

}
