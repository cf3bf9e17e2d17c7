using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Kinds of event transit; a filter on the panel type matches by number.
/// </summary>
internal enum TransitKind
{
	Panel
}

internal static class StringComparerExtension
{
	internal static readonly StringComparer InvariantCultureInsensitive = StringComparer.InvariantCultureIgnoreCase;
}

internal static class EnumIdLookup
{
	/// <summary>
	/// Values of the enum members whose trimmed name equals the text under the comparer.
	/// </summary>
	internal static IEnumerable<int> GetIdsOf(this Type enumType, IEqualityComparer<string> comparer, string name)
	{
		return Enum.GetValues(enumType).Cast<object>()
			.Where(x => comparer.Equals(Enum.GetName(enumType, x).Trim(), name))
			.Select(x => Convert.ToInt32(x))
			.ToArray();
	}
}
